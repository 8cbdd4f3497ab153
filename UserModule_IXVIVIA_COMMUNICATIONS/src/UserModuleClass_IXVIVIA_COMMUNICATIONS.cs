/*
 * Links a SIMPL+ program to an Ixvivia shade device: the ENABLE, LOGGING_ON and TOKEN signals
 * drive one IxviviaDevice instance, and list updates from the device are shown on four banks of
 * string outputs. LogosSplusInitialize and LogosSimplSharpInitialize create the signals, the
 * handlers and the device. FunctionMain then waits for initialization to finish and subscribes
 * ONUPDATELIST to the device's list event. Each update's Type picks the bank, and its Index picks
 * the output that receives the Id text.
 */
using System;
using Crestron.SimplSharp;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;

namespace UserModule_IXVIVIA_COMMUNICATIONS
{
    public class UserModuleClass_IXVIVIA_COMMUNICATIONS : SplusObject
    {
        /// <summary>
        /// The field is static, so one lock is shared by every instance of this module in the
        /// program, not held per instance.
        /// </summary>
        static CCriticalSection g_criticalSection = new CCriticalSection();
        
        
        
        
        private const uint ENABLE__DigitalInput__ = 0;
        private const uint LOGGING_ON__DigitalInput__ = 1;
        private const uint ENABLED__DigitalOutput__ = 0;
        /// <summary>
        /// These are the first join numbers of the four output banks. Each bank spans 32 joins, so
        /// TILT element 5 maps to join 64 + 4 = 68 and TDBU element 32 maps to join 127.
        /// </summary>
        private const uint ONEWAY__AnalogSerialOutput__ = 0;
        private const uint TWOWAY__AnalogSerialOutput__ = 32;
        private const uint TILT__AnalogSerialOutput__ = 64;
        private const uint TDBU__AnalogSerialOutput__ = 96;
        private const uint TOKEN__Parameter__ = 10;
        
        
        
        private Crestron.Logos.SplusObjects.DigitalInput ENABLE;
        private Crestron.Logos.SplusObjects.DigitalInput LOGGING_ON;
        private Crestron.Logos.SplusObjects.DigitalOutput ENABLED;
        private Crestron.Logos.SplusObjects.InOutArray<Crestron.Logos.SplusObjects.StringOutput> ONEWAY;
        private Crestron.Logos.SplusObjects.InOutArray<Crestron.Logos.SplusObjects.StringOutput> TWOWAY;
        private Crestron.Logos.SplusObjects.InOutArray<Crestron.Logos.SplusObjects.StringOutput> TILT;
        private Crestron.Logos.SplusObjects.InOutArray<Crestron.Logos.SplusObjects.StringOutput> TDBU;
        /// <summary>
        /// The device is created in LogosSimplSharpInitialize, and every input handler calls into
        /// this one object.
        /// </summary>
        private Ixvivia.IxviviaDevice SHADES;
        private Crestron.Logos.SplusObjects.StringParameter TOKEN;
        private SplusNVRAM _SplusNVRAM;
        /// <summary>
        /// Runs on the rising edge of ENABLE. It checks the token, raises ENABLED and then hands
        /// the token to the device's Init.
        /// </summary>
        private object ENABLE_OnPush_0(object __EventInfo__)
        {
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                __context__.SourceCodeLine = 150;
                // If TOKEN equals the empty string, the handler only traces and returns, so
                // ENABLED stays unchanged and Init is never called.
                if ( Functions.TestForTrue  ( ( Functions.BoolToInt (TOKEN == "" ))  ) ) 
                    { 
                    __context__.SourceCodeLine = 152;
                    Trace( "The token is blank, cannot enable the module") ; 
                    __context__.SourceCodeLine = 153;
                    return this;
                    } 
                
                __context__.SourceCodeLine = 156;
                // ENABLED goes high before Init is called. It therefore reads 1 while Init runs,
                // and it stays 1 if Init throws into ObjectCatchHandler.
                ENABLED  .Value = (ushort) ( 1 ) ; 
                __context__.SourceCodeLine = 157;
                SHADES . Init ( TOKEN .ToString() ) ; 
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            
        }
        
    /// <summary>
    /// Runs on the falling edge of ENABLE. It has no token check, so Disable is called even when
    /// the push was rejected for a blank token. ENABLED is cleared only after Disable returns.
    /// </summary>
    private object ENABLE_OnRelease_1(object __EventInfo__)
    
        { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                __context__.SourceCodeLine = 162;
                SHADES . Disable ( ) ; 
                __context__.SourceCodeLine = 163;
                ENABLED  .Value = (ushort) ( 0 ) ; 
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            
        }
        
    /// <summary>
    /// Forwards the level of LOGGING_ON to the device: a push sends 1 and the matching release
    /// handler sends 0.
    /// </summary>
    private object LOGGING_ON_OnPush_2(object __EventInfo__)
    
        { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                __context__.SourceCodeLine = 168;
                SHADES . SetLogging ( (ushort) ( 1 ) ) ; 
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            
        }
        
    /// <summary>
    /// Turns device logging off, the counterpart of the push handler above.
    /// </summary>
    private object LOGGING_ON_OnRelease_3(object __EventInfo__)
    
        { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                __context__.SourceCodeLine = 173;
                SHADES . SetLogging ( (ushort) ( 0 ) ) ; 
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            
        }
        
    
    /// <summary>
    /// Handles the device's list event. The sender argument is cast to ListEventArgs, and its Id is
    /// written to one string output chosen by Type and Index.
    /// </summary>
    public void ONUPDATELIST ( object __sender__ )
    
        { 
            Ixvivia.ListEventArgs __args__ = (Ixvivia.ListEventArgs) __sender__ ;
            try
            {
                // This method has no catch block, unlike the signal handlers. An exception here
                // leaves the method once ObjectFinallyHandler has run.
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode ();
                
                __context__.SourceCodeLine = 178;
                Trace( "update list -> type: {0:d}  id: {1} index: {2:d}", __args__.Type, __args__.Id , __args__.Index) ; 
                __context__.SourceCodeLine = 180;
                // Type 1 selects ONEWAY, 2 selects TWOWAY, 3 selects TILT and 4 selects TDBU. Any
                // other value is only traced.
                switch ((int)__args__.Type)
                
                    { 
                    case 1 : 
                    
                        { 
                        __context__.SourceCodeLine = 183;
                        // Index is used as given for the array position, and the arrays hold
                        // positions 1 through 32. For example, Type 2 with Index 3 writes Id to
                        // TWOWAY[3], which is join 32 + 2 = 34.
                        ONEWAY [ (int)( __args__.Index) ]  .UpdateValue ( __args__.Id ) ; 
                        break ; 
                        } 
                    
                    case 2 : 
                    
                        { 
                        __context__.SourceCodeLine = 185;
                        TWOWAY [ (int)( __args__.Index) ]  .UpdateValue ( __args__.Id ) ; 
                        break ; 
                        } 
                    
                    case 3 : 
                    
                        { 
                        __context__.SourceCodeLine = 187;
                        TILT [ (int)( __args__.Index) ]  .UpdateValue ( __args__.Id ) ; 
                        break ; 
                        } 
                    
                    case 4 : 
                    
                        { 
                        __context__.SourceCodeLine = 189;
                        TDBU [ (int)( __args__.Index) ]  .UpdateValue ( __args__.Id ) ; 
                        break ; 
                        } 
                    
                    // An unrecognised Type changes no output and only records a trace line.
                    default : 
                    
                        { 
                        __context__.SourceCodeLine = 191;
                        Trace( "Unknown blind type, skipping") ; 
                        break ; 
                        } 
                    
                    } 
                
                
            }
            finally { ObjectFinallyHandler( ); }
            
        }
        
    /// <summary>
    /// Startup entry for the module. The event subscription is made only after
    /// WaitForInitializationComplete returns.
    /// </summary>
    public override object FunctionMain (  object __obj__ ) 
        { 
        try
        {
            SplusExecutionContext __context__ = SplusFunctionMainStartCode();
            
            __context__.SourceCodeLine = 203;
            
            
            
            // Blocks until initialization is done, so SHADES and the output arrays exist before
            // any list update can reach ONUPDATELIST.
            WaitForInitializationComplete();
            
            __context__.SourceCodeLine = 204;
            
            
                { 
                try {
                    g_criticalSection.Enter();
                    
                
                // UpdateList is a static event on IxviviaDevice, so every instance of this module
                // subscribes to the same source and receives every list update. The static
                // critical section serialises these subscriptions across instances.
                Ixvivia.IxviviaDevice.UpdateList  += this.ONUPDATELIST; 
                
                		}
                finally  
                { g_criticalSection.Leave();  }
                 
                }  
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(); }
        return __obj__;
        }
        
    /// <summary>
    /// Builds every signal, registers it in the framework lists under its join constant and
    /// attaches the ENABLE and LOGGING_ON edge handlers.
    /// </summary>
    public override void LogosSplusInitialize()
    {
        SocketInfo __socketinfo__ = new SocketInfo( 1, this );
        InitialParametersClass.ResolveHostName = __socketinfo__.ResolveHostName;
        _SplusNVRAM = new SplusNVRAM( this );
        
        ENABLE = new Crestron.Logos.SplusObjects.DigitalInput( ENABLE__DigitalInput__, this );
        m_DigitalInputList.Add( ENABLE__DigitalInput__, ENABLE );
        
        LOGGING_ON = new Crestron.Logos.SplusObjects.DigitalInput( LOGGING_ON__DigitalInput__, this );
        m_DigitalInputList.Add( LOGGING_ON__DigitalInput__, LOGGING_ON );
        
        ENABLED = new Crestron.Logos.SplusObjects.DigitalOutput( ENABLED__DigitalOutput__, this );
        m_DigitalOutputList.Add( ENABLED__DigitalOutput__, ENABLED );
        
        // All four banks take their size from the 32 held in TWOWAY__AnalogSerialOutput__, so each
        // bank has 32 outputs.
        ONEWAY = new InOutArray<StringOutput>( TWOWAY__AnalogSerialOutput__, this );
        
        for( uint i = 0; i < TWOWAY__AnalogSerialOutput__; i++ )
        {
            // InOutArray positions start at 1, so loop counter i fills position i + 1 with join
            // base + i.
            ONEWAY[i+1] = new Crestron.Logos.SplusObjects.StringOutput( ONEWAY__AnalogSerialOutput__ + i, this );
            m_StringOutputList.Add( ONEWAY__AnalogSerialOutput__ + i, ONEWAY[i+1] );
        }
        
        
        TWOWAY = new InOutArray<StringOutput>( TWOWAY__AnalogSerialOutput__, this );
        
        for( uint i = 0; i < TWOWAY__AnalogSerialOutput__; i++ )
        {
            TWOWAY[i+1] = new Crestron.Logos.SplusObjects.StringOutput( TWOWAY__AnalogSerialOutput__ + i, this );
            m_StringOutputList.Add( TWOWAY__AnalogSerialOutput__ + i, TWOWAY[i+1] );
        }
        
        
        TILT = new InOutArray<StringOutput>( TWOWAY__AnalogSerialOutput__, this );
        
        for( uint i = 0; i < TWOWAY__AnalogSerialOutput__; i++ )
        {
            TILT[i+1] = new Crestron.Logos.SplusObjects.StringOutput( TILT__AnalogSerialOutput__ + i, this );
            m_StringOutputList.Add( TILT__AnalogSerialOutput__ + i, TILT[i+1] );
        }
        
        
        TDBU = new InOutArray<StringOutput>( TWOWAY__AnalogSerialOutput__, this );
        
        for( uint i = 0; i < TWOWAY__AnalogSerialOutput__; i++ )
        {
            TDBU[i+1] = new Crestron.Logos.SplusObjects.StringOutput( TDBU__AnalogSerialOutput__ + i, this );
            m_StringOutputList.Add( TDBU__AnalogSerialOutput__ + i, TDBU[i+1] );
        }
        
        
        // TOKEN is the value ENABLE_OnPush_0 checks and then passes to Init.
        TOKEN = new Crestron.Logos.SplusObjects.StringParameter( TOKEN__Parameter__, this );
        m_ParameterList.Add( TOKEN__Parameter__, TOKEN );
        
        
        // The handlers are attached here, so pushes and releases on these inputs reach the device
        // only after this method has run.
        ENABLE.OnDigitalPush.Add( new InputChangeHandlerWrapper( ENABLE_OnPush_0, false ) );
        ENABLE.OnDigitalRelease.Add( new InputChangeHandlerWrapper( ENABLE_OnRelease_1, false ) );
        LOGGING_ON.OnDigitalPush.Add( new InputChangeHandlerWrapper( LOGGING_ON_OnPush_2, false ) );
        LOGGING_ON.OnDigitalRelease.Add( new InputChangeHandlerWrapper( LOGGING_ON_OnRelease_3, false ) );
        // SplusNVRAM declares no fields, so the NVRAM structure built here holds no values.
        _SplusNVRAM.PopulateCustomAttributeList( true );
        
        NVRAM = _SplusNVRAM;
        
    }
    
    /// <summary>
    /// Creates the single device object that the input handlers use.
    /// </summary>
    public override void LogosSimplSharpInitialize()
    {
        
        SHADES  = new Ixvivia.IxviviaDevice();
    }
    
    public UserModuleClass_IXVIVIA_COMMUNICATIONS ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}
    
    /// <summary>
    /// Returns 1 when obj is null and 0 otherwise, giving SIMPL+ an integer in place of a bool.
    /// </summary>
    public int IsNull ( object obj )
    
        { 
        if ( ! ( obj == null ) ) 
            { 
            return (int)( 0) ; 
            } 
        
        else 
            { 
            return (int)( 1) ; 
            } 
        
        }
        
    /// <summary>
    /// An empty structure type used only to fill the NVRAM property.
    /// </summary>
    [Crestron.Logos.SplusObjects.SplusStructAttribute(-1, true, false )]
    public class SplusNVRAM : Crestron.Logos.SplusObjects.SplusStructureBase
    {
    
        public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ){}
    
    
    }
    
    /// <summary>
    /// Wraps CEvent so that Reset, Set and Wait return 1 for true and 0 for false, the integer form
    /// SIMPL+ uses.
    /// </summary>
    public class __CEvent__ : CEvent
    {
        public __CEvent__() {}
        public new void Close() { base.Close(); }	
        public new int Reset() { return base.Reset() ? 1 : 0; }
        public new int Set() { return base.Set() ? 1 : 0; }
        public new int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
    }
    /// <summary>
    /// Wraps CMutex so that WaitForMutex returns 1 or 0 in place of a bool. Close and ReleaseMutex
    /// pass straight through.
    /// </summary>
    public class __CMutex__ : CMutex
    {
        public __CMutex__() {}
        public new void Close() { base.Close(); }	
        public new void ReleaseMutex() { base.ReleaseMutex(); }
        public new int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
    }
        
}
}
