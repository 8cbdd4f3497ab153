/*
 * Connects one shade between SIMPL+ signals and the Ixvivia library. Pushes on UP, DOWN and STOP
 * and changes on POSITION go to the SHADES device, addressed by the string in ID. They are sent
 * only while ENABLED_FB is nonzero. FunctionMain first sets ID from the DEVICEID parameter, and a
 * later change on ID$ replaces it. FunctionMain then subscribes to the static update and enabled
 * events. Enabled events set ENABLED_FB. Update events whose Id equals ID refresh the position,
 * RSSI and battery outputs, along with the direction and low-battery flags derived from them.
 */
using System;
using Crestron.SimplSharp;                          	// For Basic SIMPL# Classes
using System.Security;
using Crestron.Logos.SplusObjects;
using Crestron.Logos.SplusLibrary;
using Ixvivia;

namespace UserModule_IXVIVIA_TWO_WAY
{
    /// <summary>
    /// S+ module for one shade: pushes and position changes go out through SHADES only while
    /// ENABLED_FB is high, and status updates from the shared Ixvivia events are filtered to this
    /// module's ID.
    /// </summary>
    public class UserModuleClass_IXVIVIA_TWO_WAY : Crestron.Logos.SplusObjects.SplusObject
    {
        /// <summary>
        /// Static, so every instance of this module shares one lock around subscribing to the
        /// static Ixvivia events.
        /// </summary>
        static CCriticalSection g_criticalSection = new CCriticalSection();
        
        /// <summary>
        /// Signal indexes. Inputs and outputs are numbered separately, so UP and UP_FB can both be
        /// 0. Analog and string inputs share one sequence, which is why ID$ is 1 after POSITION's
        /// 0. Each index is passed to its signal's constructor and also used as its key in the
        /// matching list in LogosSplusInitialize.
        /// </summary>
        const uint UP__DigitalInput__ = 0;
        const uint DOWN__DigitalInput__ = 1;
        const uint STOP__DigitalInput__ = 2;
        const uint POSITION__AnalogSerialInput__ = 0;
        const uint ID__DOLLAR____AnalogSerialInput__ = 1;
        const uint UP_FB__DigitalOutput__ = 0;
        const uint DOWN_FB__DigitalOutput__ = 1;
        const uint BATTERYLOW_FB__DigitalOutput__ = 2;
        const uint ENABLED_FB__DigitalOutput__ = 3;
        const uint CURRENTPOSITION_FB__AnalogSerialOutput__ = 0;
        const uint BATTERYLEVEL_FB__AnalogSerialOutput__ = 1;
        const uint RSSI_FB__AnalogSerialOutput__ = 2;
        /// <summary>
        /// Parameter indexes, used as keys in m_ParameterList alongside the signal indexes above.
        /// </summary>
        const uint BATTERYLOWLEVEL__Parameter__ = 10;
        const uint DEVICEID__Parameter__ = 11;
        
        Crestron.Logos.SplusObjects.DigitalInput UP;
        Crestron.Logos.SplusObjects.DigitalInput DOWN;
        Crestron.Logos.SplusObjects.DigitalInput STOP;
        Crestron.Logos.SplusObjects.AnalogInput POSITION;
        Crestron.Logos.SplusObjects.StringInput ID__DOLLAR__;
        Crestron.Logos.SplusObjects.DigitalOutput UP_FB;
        Crestron.Logos.SplusObjects.DigitalOutput DOWN_FB;
        Crestron.Logos.SplusObjects.DigitalOutput BATTERYLOW_FB;
        Crestron.Logos.SplusObjects.DigitalOutput ENABLED_FB;
        Crestron.Logos.SplusObjects.AnalogOutput CURRENTPOSITION_FB;
        Crestron.Logos.SplusObjects.AnalogOutput BATTERYLEVEL_FB;
        Crestron.Logos.SplusObjects.AnalogOutput RSSI_FB;
        Ixvivia.IxviviaDevice SHADES;
        /// <summary>
        /// The one device id this instance works with. Every command is sent to it, and it is the
        /// filter applied to incoming updates. Like ID$, it holds 16 ASCII characters.
        /// </summary>
        Crestron.Logos.SplusObjects.CrestronString ID;
        Crestron.Logos.SplusObjects.UShortParameter BATTERYLOWLEVEL;
        Crestron.Logos.SplusObjects.StringParameter DEVICEID;
        /// <summary>
        /// The NVRAM structure declares no fields, so this module keeps nothing in it.
        /// </summary>
        SplusNVRAM _SplusNVRAM;
        
        /// <summary>
        /// Raises BATTERYLOW_FB only when the reported level is strictly below BATTERYLOWLEVEL.
        /// With the parameter at 20, a level of 19 gives 1 and a level of 20 gives 0. With the
        /// parameter at 0, the flag is never raised.
        /// </summary>
        private void SETBATTERYLOW ( SplusExecutionContext __context__, ushort VALUE ) 
            { 
            
            __context__.SourceCodeLine = 103;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (BATTERYLOWLEVEL  .Value > VALUE))  ) ) 
                {
                __context__.SourceCodeLine = 104;
                BATTERYLOW_FB  .Value = (ushort) ( 1 ) ; 
                }
            
            else 
                {
                __context__.SourceCodeLine = 106;
                BATTERYLOW_FB  .Value = (ushort) ( 0 ) ; 
                }
            
            
            }
            
        /// <summary>
        /// Derives both direction flags from one position. Only exactly 100 gives DOWN_FB high and
        /// UP_FB low. Every other value, including 0 and 99, gives UP_FB high and DOWN_FB low.
        /// After a call the two flags are always opposite.
        /// </summary>
        private void SETOPENCLOSE ( SplusExecutionContext __context__, ushort VALUE ) 
            { 
            
            __context__.SourceCodeLine = 111;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (VALUE == 100))  ) ) 
                {
                // Clears the flag that should be off before setting the other, so the two are
                // never high together between the writes.
                __context__.SourceCodeLine = 113;
                UP_FB  .Value = (ushort) ( 0 ) ; 
                __context__.SourceCodeLine = 114;
                DOWN_FB  .Value = (ushort) ( 1 ) ; 
                }
            
            else 
                {
                // Same order as the branch above: the flag going low is written first.
                __context__.SourceCodeLine = 118;
                DOWN_FB  .Value = (ushort) ( 0 ) ; 
                __context__.SourceCodeLine = 119;
                UP_FB  .Value = (ushort) ( 1 ) ; 
                }
            
            
            }
            
        /// <summary>
        /// Runs on each push of UP. The trace is written whether or not the command goes out, and
        /// its first value is the enabled state, so a logged 0 marks a push that was not sent.
        /// </summary>
        object UP_OnPush_0 ( Object __EventInfo__ )
        
            { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                __context__.SourceCodeLine = 130;
                Trace( "[{0:d}] Sending UP to {1}", (ushort)( ENABLED_FB  .Value), ID ) ; 
                __context__.SourceCodeLine = 131;
                // Any nonzero ENABLED_FB counts as enabled. While it is 0, the push is traced but
                // nothing is sent and nothing is kept for later.
                if ( Functions.TestForTrue  ( ( ENABLED_FB  .Value)  ) ) 
                    {
                    __context__.SourceCodeLine = 131;
                    // Sends to ID, which may differ from DEVICEID once ID$ has been written; updates
                    // are matched against ID too.
                    SHADES . OpenStd ( ID .ToString()) ; 
                    }
                
            
            
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler( __SignalEventArg__ ); }
        
        
            return this;
        
            }
            
        /// <summary>
        /// Same pattern as UP, but it calls CloseStd on SHADES for the current ID.
        /// </summary>
        object DOWN_OnPush_1 ( Object __EventInfo__ )
        
            { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                __context__.SourceCodeLine = 136;
                Trace( "[{0:d}] Sending DOWN to {1}", (ushort)( ENABLED_FB  .Value), ID ) ; 
                __context__.SourceCodeLine = 137;
                if ( Functions.TestForTrue  ( ( ENABLED_FB  .Value)  ) ) 
                    {
                    __context__.SourceCodeLine = 137;
                    SHADES . CloseStd ( ID .ToString()) ; 
                    }
                
            
            
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler( __SignalEventArg__ ); }
        
        
            return this;
        
            }
            
        /// <summary>
        /// Same pattern as UP, but it calls StopStd. While disabled, a stop is traced only.
        /// </summary>
        object STOP_OnPush_2 ( Object __EventInfo__ )
        
            { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                __context__.SourceCodeLine = 142;
                Trace( "[{0:d}] Sending STOP to {1}", (ushort)( ENABLED_FB  .Value), ID ) ; 
                __context__.SourceCodeLine = 143;
                if ( Functions.TestForTrue  ( ( ENABLED_FB  .Value)  ) ) 
                    {
                    __context__.SourceCodeLine = 143;
                    SHADES . StopStd ( ID .ToString()) ; 
                    }
                
            
            
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler( __SignalEventArg__ ); }
        
        
            return this;
        
            }
            
        /// <summary>
        /// Fires on every analog change, not only on pushes, and forwards the raw value unchanged.
        /// No trace is written here. A change that arrives while ENABLED_FB is 0 is not stored, so
        /// it is not sent later when the device becomes enabled.
        /// </summary>
        object POSITION_OnChange_3 ( Object __EventInfo__ )
        
            { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                __context__.SourceCodeLine = 148;
                if ( Functions.TestForTrue  ( ( ENABLED_FB  .Value)  ) ) 
                    {
                    __context__.SourceCodeLine = 148;
                    SHADES . PositionStd ( ID .ToString(), (ushort)(  POSITION.UshortValue ) ) ; 
                    }
                
            
            
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler( __SignalEventArg__ ); }
        
        
            return this;
        
            }
            
        /// <summary>
        /// Replaces ID with the new ID$ text without calling SHADES. The new id applies to the next
        /// push or position change and to the next update comparison. Nothing restores the DEVICEID
        /// value afterwards.
        /// </summary>
        object ID__DOLLAR___OnChange_4 ( Object __EventInfo__ )
        
            { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                __context__.SourceCodeLine = 153;
                Trace( "Using {0} as the device id", ID__DOLLAR__ ) ; 
                __context__.SourceCodeLine = 154;
                ID  .UpdateValue ( ID__DOLLAR__  ) ; 
                
            
            
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler( __SignalEventArg__ ); }
        
        
            return this;
        
            }
            
        /// <summary>
        /// Runs on the Ixvivia library's thread, not an S+ signal event, so it uses the SIMPL#
        /// delegate start code and has no catch block; an exception here is not passed to
        /// ObjectCatchHandler.
        /// </summary>
        public void ONENABLEDEVENT ( object __sender__ )
            {
         Ixvivia . EnabledEventArgs EVENTARGS = (Ixvivia . EnabledEventArgs) __sender__ ;
        try
        {
        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
        
            
            __context__.SourceCodeLine = 160;
            // State is converted through int to ushort and written straight to ENABLED_FB. Unlike
            // updates, enabled events are not compared with ID, so every instance of this module
            // follows each one.
            ENABLED_FB  .Value = (ushort) ( (int)EVENTARGS.State ) ; 
            
            
        }
        finally { ObjectFinallyHandler(); }
            
        }
        
    /// <summary>
    /// Every instance receives every update from the static event, so each one checks the Id before
    /// touching its outputs. On a match it writes RSSI, then position and the direction flags, then
    /// battery level and the low flag.
    /// </summary>
    public void ONUPDATEEVENT ( object __sender__ )
        {
        Ixvivia . ResponseEventArgs EVENTARGS = (Ixvivia . ResponseEventArgs) __sender__ ;
        try
        {
        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
        
            
            __context__.SourceCodeLine = 165;
            Trace( "UpdateEvent - {0}", EVENTARGS.Id ) ; 
            __context__.SourceCodeLine = 166;
            // Compared with ID, so a device id set through ID$ changes both where commands go and
            // which updates are accepted.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( EVENTARGS.Id != ID))  ) ) 
                {
                __context__.SourceCodeLine = 166;
                return ; 
                }
            
            __context__.SourceCodeLine = 168;
            RSSI_FB  .Value = (ushort) ( EVENTARGS.Response.Rssi ) ; 
            __context__.SourceCodeLine = 170;
            CURRENTPOSITION_FB  .Value = (ushort) ( EVENTARGS.Response.CurrentPosition ) ; 
            __context__.SourceCodeLine = 171;
            // Receives the same position just written to CURRENTPOSITION_FB, so the direction
            // flags always agree with it for this update.
            SETOPENCLOSE (  __context__ , (ushort)( EVENTARGS.Response.CurrentPosition )) ; 
            __context__.SourceCodeLine = 173;
            BATTERYLEVEL_FB  .Value = (ushort) ( EVENTARGS.Response.BatteryLevel ) ; 
            __context__.SourceCodeLine = 174;
            // Receives the level just written to BATTERYLEVEL_FB, so BATTERYLOW_FB is judged
            // against the same number that is shown.
            SETBATTERYLOW (  __context__ , (ushort)( EVENTARGS.Response.BatteryLevel )) ; 
            
            
        }
        finally { ObjectFinallyHandler(); }
            
        }
        
    /// <summary>
    /// Runs once at startup. Initialization is awaited before DEVICEID is read, so ID gets the
    /// configured parameter value. The events are subscribed only after that, so the first update
    /// is already compared against a set id.
    /// </summary>
    public override object FunctionMain (  object __obj__ ) 
        { 
        try
        {
        SplusExecutionContext __context__ = SplusFunctionMainStartCode();
        
        
        __context__.SourceCodeLine = 184;
        WaitForInitializationComplete ( ) ; 
        __context__.SourceCodeLine = 185;
        ID  .UpdateValue ( DEVICEID  ) ; 
        __context__.SourceCodeLine = 186;
        
        // Every instance adds its handler to the same static events during startup. Each add is
        // therefore made under the shared lock, and the finally releases the lock even if the add
        // throws.
        try
            {
            g_criticalSection.Enter();
            Ixvivia . IxviviaDevice . UpdateEvent += new Ixvivia . IxviviaDevice . UpdateEventHandler ( ONUPDATEEVENT ) ; 
            }
        finally
            {
            g_criticalSection.Leave();
            }
        
        __context__.SourceCodeLine = 187;
        
        // Update handling does not read ENABLED_FB, so the order of these two subscriptions does
        // not change which updates are shown.
        try
            {
            g_criticalSection.Enter();
            Ixvivia . IxviviaDevice . EnabledEvent += new Ixvivia . IxviviaDevice . EnabledEventHandler ( ONENABLEDEVENT ) ; 
            }
        finally
            {
            g_criticalSection.Leave();
            }
        
        
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        
        
        finally { ObjectFinallyHandler(); }
	        return __obj__;
        }
        
    /// <summary>
    /// Creates each signal and parameter with its index and registers it under that same index. The
    /// input handlers are attached only at the end, after every signal they read or write exists.
    /// </summary>
    public override void LogosSplusInitialize()
    {
        _SplusNVRAM = new SplusNVRAM( this );
        
        // ID has the same 16-character ASCII size as ID$, so copying ID$ into it keeps the sizes
        // equal.
        ID  = new Crestron.Logos.SplusObjects.CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 16, this );
        
        UP = new Crestron.Logos.SplusObjects.DigitalInput( UP__DigitalInput__, this );
        m_DigitalInputList.Add( UP__DigitalInput__, UP );
        
        DOWN = new Crestron.Logos.SplusObjects.DigitalInput( DOWN__DigitalInput__, this );
        m_DigitalInputList.Add( DOWN__DigitalInput__, DOWN );
        
        STOP = new Crestron.Logos.SplusObjects.DigitalInput( STOP__DigitalInput__, this );
        m_DigitalInputList.Add( STOP__DigitalInput__, STOP );
        
        UP_FB = new Crestron.Logos.SplusObjects.DigitalOutput( UP_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( UP_FB__DigitalOutput__, UP_FB );
        
        DOWN_FB = new Crestron.Logos.SplusObjects.DigitalOutput( DOWN_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( DOWN_FB__DigitalOutput__, DOWN_FB );
        
        BATTERYLOW_FB = new Crestron.Logos.SplusObjects.DigitalOutput( BATTERYLOW_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( BATTERYLOW_FB__DigitalOutput__, BATTERYLOW_FB );
        
        ENABLED_FB = new Crestron.Logos.SplusObjects.DigitalOutput( ENABLED_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( ENABLED_FB__DigitalOutput__, ENABLED_FB );
        
        POSITION = new Crestron.Logos.SplusObjects.AnalogInput( POSITION__AnalogSerialInput__, this );
        m_AnalogInputList.Add( POSITION__AnalogSerialInput__, POSITION );
        
        CURRENTPOSITION_FB = new Crestron.Logos.SplusObjects.AnalogOutput( CURRENTPOSITION_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( CURRENTPOSITION_FB__AnalogSerialOutput__, CURRENTPOSITION_FB );
        
        BATTERYLEVEL_FB = new Crestron.Logos.SplusObjects.AnalogOutput( BATTERYLEVEL_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( BATTERYLEVEL_FB__AnalogSerialOutput__, BATTERYLEVEL_FB );
        
        RSSI_FB = new Crestron.Logos.SplusObjects.AnalogOutput( RSSI_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( RSSI_FB__AnalogSerialOutput__, RSSI_FB );
        
        ID__DOLLAR__ = new Crestron.Logos.SplusObjects.StringInput( ID__DOLLAR____AnalogSerialInput__, 16, this );
        m_StringInputList.Add( ID__DOLLAR____AnalogSerialInput__, ID__DOLLAR__ );
        
        BATTERYLOWLEVEL = new Crestron.Logos.SplusObjects.UShortParameter( BATTERYLOWLEVEL__Parameter__, this );
        m_ParameterList.Add( BATTERYLOWLEVEL__Parameter__, BATTERYLOWLEVEL );
        
        DEVICEID = new Crestron.Logos.SplusObjects.StringParameter( DEVICEID__Parameter__, this );
        m_ParameterList.Add( DEVICEID__Parameter__, DEVICEID );
        
        
        // Only UP, DOWN and STOP react to pushes. POSITION and ID$ react to any change of value.
        UP.OnDigitalPush.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( UP_OnPush_0, false ) );
        DOWN.OnDigitalPush.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( DOWN_OnPush_1, false ) );
        STOP.OnDigitalPush.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( STOP_OnPush_2, false ) );
        POSITION.OnAnalogChange.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( POSITION_OnChange_3, false ) );
        ID__DOLLAR__.OnSerialChange.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( ID__DOLLAR___OnChange_4, false ) );
        
        _SplusNVRAM.PopulateCustomAttributeList( true );
        
        NVRAM = _SplusNVRAM;
    }
    
    /// <summary>
    /// Each instance gets its own SHADES object, while the update and enabled events it listens to
    /// are static and shared. The push and position handlers call SHADES, so they depend on this
    /// having run.
    /// </summary>
    public override void LogosSimplSharpInitialize()
    {
        SHADES = new Ixvivia.IxviviaDevice();
        
        
    }
    
    public UserModuleClass_IXVIVIA_TWO_WAY ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}
    
    
    /// <summary>
    /// Returns 1 for null and 0 otherwise, giving an integer result that S+ conditions can test.
    /// </summary>
    public int IsNull(object obj)
    {
     return (obj == null) ? 1 : 0;     
    }
    
    
    [SplusStructAttribute(-1, true, false)]
    public class SplusNVRAM : SplusStructureBase
    {
    
        public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
        
        
    }
    
    /// <summary>
    /// Wraps CEvent so its bool results come back as 1 or 0 for S+ integer tests. Close passes
    /// straight through.
    /// </summary>
    public class __CEvent__ : CEvent
    {
        public __CEvent__() {}
        public void Close() { base.Close(); }
        public int Reset() { return base.Reset() ? 1 : 0; }
        public int Set() { return base.Set() ? 1 : 0; }
        public int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
    }
     /// <summary>
     /// Does the same for CMutex: WaitForMutex returns 1 or 0, and the other members pass straight
     /// through.
     /// </summary>
     public class __CMutex__ : CMutex
     {
         public __CMutex__() {}
         public void Close() { base.Close(); }
         public void ReleaseMutex() { base.ReleaseMutex(); }
         public int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
     }
}
}
