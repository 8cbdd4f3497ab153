/*
 * Bridges one shade's SIMPL signals to an Ixvivia.IxviviaDevice object. Button pushes and analog
 * changes become OpenStd, CloseStd, StopStd, PositionStd and AngleStd calls keyed by the text in
 * ID. Feedback comes back through two static events on the device type, which FunctionMain
 * subscribes to after loading ID from the DEVICEID parameter. ONENABLEDEVENT drives ENABLED_FB,
 * which gates every command handler. ONUPDATEEVENT copies position, angle, battery and RSSI values
 * to outputs and derives the open/closed and low-battery flags. ID is the state all handlers
 * share, and the ID$ input can replace it at any time.
 */
using System;
using Crestron.SimplSharp;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;

namespace UserModule_IXVIVIA_TWO_WAY_ANGLE
{
    /// <summary>
    /// This is one SIMPL+ module instance bound to a single shade. Commands are sent only while
    /// ENABLED_FB is high, and feedback is accepted only for ID.
    /// </summary>
    public class UserModuleClass_IXVIVIA_TWO_WAY_ANGLE : SplusObject
    {
        
        /// <summary>
        /// Signal indices are numbered from 0 within each kind (digital inputs, analog/serial
        /// inputs, digital outputs, analog outputs), so the same number names different signals in
        /// different lists. LogosSplusInitialize passes each one to its signal constructor and uses
        /// it as that signal's list key.
        /// </summary>
        private const uint UP__DigitalInput__ = 0;
        private const uint DOWN__DigitalInput__ = 1;
        private const uint STOP__DigitalInput__ = 2;
        /// <summary>
        /// POSITION and ANGLE take analog/serial slots 0 and 1, and the string input ID$ continues
        /// that same numbering at slot 2.
        /// </summary>
        private const uint POSITION__AnalogSerialInput__ = 0;
        private const uint ANGLE__AnalogSerialInput__ = 1;
        private const uint ID__DOLLAR____AnalogSerialInput__ = 2;
        private const uint UP_FB__DigitalOutput__ = 0;
        private const uint DOWN_FB__DigitalOutput__ = 1;
        private const uint BATTERYLOW_FB__DigitalOutput__ = 2;
        private const uint ENABLED_FB__DigitalOutput__ = 3;
        private const uint POSITION_FB__AnalogSerialOutput__ = 0;
        private const uint ANGLE_FB__AnalogSerialOutput__ = 1;
        private const uint BATTERYLEVEL_FB__AnalogSerialOutput__ = 2;
        private const uint RSSI_FB__AnalogSerialOutput__ = 3;
        /// <summary>
        /// The two module parameters sit at 10 and 11, apart from the signal numbering above.
        /// </summary>
        private const uint BATTERYLOWLEVEL__Parameter__ = 10;
        private const uint DEVICEID__Parameter__ = 11;
        
        Crestron.Logos.SplusObjects.DigitalInput UP;
        Crestron.Logos.SplusObjects.DigitalInput DOWN;
        Crestron.Logos.SplusObjects.DigitalInput STOP;
        Crestron.Logos.SplusObjects.AnalogInput POSITION;
        Crestron.Logos.SplusObjects.AnalogInput ANGLE;
        Crestron.Logos.SplusObjects.StringInput ID__DOLLAR__;
        Crestron.Logos.SplusObjects.DigitalOutput UP_FB;
        Crestron.Logos.SplusObjects.DigitalOutput DOWN_FB;
        Crestron.Logos.SplusObjects.DigitalOutput BATTERYLOW_FB;
        Crestron.Logos.SplusObjects.DigitalOutput ENABLED_FB;
        Crestron.Logos.SplusObjects.AnalogOutput POSITION_FB;
        Crestron.Logos.SplusObjects.AnalogOutput ANGLE_FB;
        Crestron.Logos.SplusObjects.AnalogOutput BATTERYLEVEL_FB;
        Crestron.Logos.SplusObjects.AnalogOutput RSSI_FB;
        /// <summary>
        /// One device object per module instance. Commands go out through its instance methods with
        /// the id text, while replies arrive through static events on its type, not through this
        /// object.
        /// </summary>
        Ixvivia.IxviviaDevice SHADES;
        /// <summary>
        /// Holds the target id, up to 16 ASCII characters. It is loaded from DEVICEID in
        /// FunctionMain, overwritten by each ID$ change, and compared against the Id of every
        /// reply.
        /// </summary>
        CrestronString ID;
        UShortParameter BATTERYLOWLEVEL;
        StringParameter DEVICEID;
        SplusNVRAM _SplusNVRAM = null;
        
        /// <summary>
        /// Raises BATTERYLOW_FB only when the level is strictly below BATTERYLOWLEVEL. For example,
        /// with a threshold of 20, a level of 19 gives 1, while 20 or 21 gives 0.
        /// </summary>
        private void SETBATTERYLOW (SplusExecutionContext __context__, ushort VALUE) 
            { 
            __context__.SourceCodeLine = 106;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (BATTERYLOWLEVEL.Value  >  VALUE ))  ) ) 
                { 
                __context__.SourceCodeLine = 107;
                BATTERYLOW_FB  .Value = (ushort) ( 1 ) ; 
                } 
            
            else 
                {
                __context__.SourceCodeLine = 109;
                BATTERYLOW_FB  .Value = (ushort) ( 0 ) ; 
                }
            
            
            }
            
        /// <summary>
        /// Derives open/closed flags from a reported position. Exactly 100 sets DOWN_FB, and any
        /// other value sets UP_FB. For example, 100 gives DOWN_FB=1 and UP_FB=0, while 0 or 57
        /// gives UP_FB=1 and DOWN_FB=0. Each branch clears the opposite output before setting its
        /// own.
        /// </summary>
        private void SETOPENCLOSE (SplusExecutionContext __context__, ushort VALUE) 
            { 
            __context__.SourceCodeLine = 114;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( VALUE == 100 ))  ) ) 
                { 
                __context__.SourceCodeLine = 116;
                UP_FB  .Value = (ushort) ( 0 ) ; 
                __context__.SourceCodeLine = 117;
                DOWN_FB  .Value = (ushort) ( 1 ) ; 
                } 
            
            else 
                { 
                __context__.SourceCodeLine = 121;
                DOWN_FB  .Value = (ushort) ( 0 ) ; 
                __context__.SourceCodeLine = 122;
                UP_FB  .Value = (ushort) ( 1 ) ; 
                }
            
            
            }
            
        /// <summary>
        /// Handles a rising edge on UP. Exceptions inside are passed to ObjectCatchHandler rather
        /// than escaping, and ObjectFinallyHandler runs on every path.
        /// </summary>
        object UP_OnPush_0 ( Object __EventInfo__ )
        
            { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 132;
                // The trace runs before the enable check, so a press while disabled is still
                // logged, showing [0].
                Trace( "[{0:d}] Sending UP to {1}", (ushort)ENABLED_FB  .Value, ID ) ; 
                __context__.SourceCodeLine = 133;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value)  ) 
                    {
                    __context__.SourceCodeLine = 133;
                    SHADES . OpenStd ( ( ID ).ToString() ) ; 
                    }
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            
        }
        
    /// <summary>
    /// Same pattern as the UP handler, but calls CloseStd. A push while ENABLED_FB is low is only
    /// traced.
    /// </summary>
    object DOWN_OnPush_1 ( Object __EventInfo__ )
    
        { 
        Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
            __context__.SourceCodeLine = 138;
            Trace( "[{0:d}] Sending DOWN to {1}", (ushort)ENABLED_FB  .Value, ID ) ; 
            __context__.SourceCodeLine = 139;
            if ( Functions.TestForTrue  ( ENABLED_FB  .Value)  ) 
                {
                __context__.SourceCodeLine = 139;
                SHADES . CloseStd ( ( ID ).ToString() ) ; 
                }
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__SignalEventArg__); }
        return this;
        
    }
    
/// <summary>
/// Same gate as UP and DOWN. StopStd is sent only while enabled, with the current ID text.
/// </summary>
object STOP_OnPush_2 ( Object __EventInfo__ )

    { 
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        __context__.SourceCodeLine = 144;
        Trace( "[{0:d}] Sending STOP to {1}", (ushort)ENABLED_FB  .Value, ID ) ; 
        __context__.SourceCodeLine = 145;
        if ( Functions.TestForTrue  ( ENABLED_FB  .Value)  ) 
            {
            __context__.SourceCodeLine = 145;
            SHADES . StopStd ( ( ID ).ToString() ) ; 
            }
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}


/// <summary>
/// Sends the raw POSITION value unscaled on every analog change, so any value from 0 to 65535
/// reaches PositionStd. Unlike the buttons, nothing is traced, and changes made while disabled are
/// dropped, not queued.
/// </summary>
object POSITION_OnChange_3 ( Object __EventInfo__ )

    { 
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        __context__.SourceCodeLine = 150;
        if ( Functions.TestForTrue  ( ENABLED_FB  .Value)  ) 
            {
            __context__.SourceCodeLine = 150;
            SHADES . PositionStd ( ( ID ).ToString() , (ushort)( POSITION  .UshortValue) ) ; 
            }
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}


/// <summary>
/// Mirrors the POSITION handler for ANGLE, passing its raw value to AngleStd only while enabled.
/// </summary>
object ANGLE_OnChange_4 ( Object __EventInfo__ )

    { 
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        __context__.SourceCodeLine = 155;
        if ( Functions.TestForTrue  ( ENABLED_FB  .Value)  ) 
            {
            __context__.SourceCodeLine = 155;
            SHADES . AngleStd ( ( ID ).ToString() , (ushort)( ANGLE  .UshortValue) ) ; 
            }
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}


/// <summary>
/// Lets the program retarget this instance at run time. After the copy, later commands and accepted
/// replies both use the new id, replacing whatever DEVICEID supplied.
/// </summary>
object ID__DOLLAR___OnChange_5 ( Object __EventInfo__ )

    { 
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        __context__.SourceCodeLine = 160;
        Trace( "Using {0} as the device id", ID__DOLLAR__ ) ; 
        __context__.SourceCodeLine = 161;
        ID  .UpdateValue ( ID__DOLLAR__  ) ; 
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}


/// <summary>
/// Receives the static EnabledEvent. There is no id check here, so every subscribed instance copies
/// State from every raised enabled event.
/// </summary>
public void ONENABLEDEVENT ( object __sender__ )

    { 
    Ixvivia.EnabledEventArgs E = (Ixvivia.EnabledEventArgs) __sender__;
    try
    {
        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
        __context__.SourceCodeLine = 166;
        // ENABLED_FB is both a visible output and the gate read by all five command handlers.
        ENABLED_FB  .Value = (ushort) ( E.State ) ; 
        
    }
    finally { ObjectFinallyHandler(); }
    
}


/// <summary>
/// Unlike the signal handlers, this has try/finally with no catch, so an exception thrown here
/// leaves the method after ObjectFinallyHandler runs.
/// </summary>
public void ONUPDATEEVENT ( object __sender__ )

    { 
    Ixvivia.ResponseEventArgs E = (Ixvivia.ResponseEventArgs) __sender__;
    try
    {
        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
        __context__.SourceCodeLine = 171;
        // Tracing happens before the id filter, so every instance logs every reply it receives,
        // including replies for other shades.
        Trace( "UpdateEvent - {0}", E.Id ) ; 
        __context__.SourceCodeLine = 172;
        // Replies from every device arrive on one static event, so each instance drops any reply
        // whose Id differs from ID. An id set later through ID$ changes both where commands go
        // and which feedback is accepted.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( E .Id != ID ))  ) ) 
            {
            __context__.SourceCodeLine = 172;
            return ; 
            }
        
        __context__.SourceCodeLine = 174;
        // RSSI is copied straight across and drives no other output.
        RSSI_FB  .Value = (ushort) ( E.Response.Rssi ) ; 
        __context__.SourceCodeLine = 176;
        POSITION_FB  .Value = (ushort) ( E.Response.CurrentPosition ) ; 
        __context__.SourceCodeLine = 177;
        // SETOPENCLOSE reads the same response value just written to POSITION_FB, so the
        // open/closed flags always match the reported position of this reply.
        SETOPENCLOSE (  __context__ , (ushort)( E.Response.CurrentPosition )) ; 
        __context__.SourceCodeLine = 179;
        // Angle feedback is passed through unchanged and does not affect UP_FB or DOWN_FB.
        ANGLE_FB  .Value = (ushort) ( E.Response.CurrentAngle ) ; 
        __context__.SourceCodeLine = 181;
        BATTERYLEVEL_FB  .Value = (ushort) ( E.Response.BatteryLevel ) ; 
        __context__.SourceCodeLine = 182;
        // The low-battery flag is computed from this reply's level against the BATTERYLOWLEVEL
        // parameter, in step with BATTERYLEVEL_FB just above.
        SETBATTERYLOW (  __context__ , (ushort)( E.Response.BatteryLevel )) ; 
        
    }
    finally { ObjectFinallyHandler(); }
    
}


/// <summary>
/// Runs once per instance. It reads parameters only after initialization completes, sets ID, and
/// then subscribes to the device events, so the first reply is already compared against the
/// DEVICEID value.
/// </summary>
public override object FunctionMain (  object __obj__ ) 
    { 
    try
    {
        SplusExecutionContext __context__ = SplusFunctionMainStartCode();
        __context__.SourceCodeLine = 192;
        // Waits for initialization before DEVICEID is read; reading it earlier could give a
        // parameter value that has not been set yet.
        WaitForInitializationComplete ( ) ; 
        __context__.SourceCodeLine = 193;
        // Seeds ID from the parameter. An ID$ change arriving afterwards overwrites it.
        ID  .UpdateValue ( DEVICEID  ) ; 
        __context__.SourceCodeLine = 194;
        // Both subscriptions go to static events on Ixvivia.IxviviaDevice, so every module instance in
        // the program adds its own handlers to the same lists. The shared static critical section
        // serializes those additions across instances.
        g_criticalSection.Enter();
        try {
        Ixvivia.IxviviaDevice.UpdateEvent += new Ixvivia.IxviviaDevice.UpdateEventHandler(ONUPDATEEVENT);
        }
        finally { g_criticalSection.Leave(); }
        __context__.SourceCodeLine = 195;
        g_criticalSection.Enter();
        try {
        Ixvivia.IxviviaDevice.EnabledEvent += new Ixvivia.IxviviaDevice.EnabledEventHandler(ONENABLEDEVENT);
        }
        finally { g_criticalSection.Leave(); }
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(); }
    return __obj__;
    }
    
/// <summary>
/// Builds every signal and parameter, registers each in its list under the index constants, and
/// only then attaches the input handlers, so each handler sees fully constructed fields.
/// </summary>
public override void LogosSplusInitialize()
{
    _SplusNVRAM = new SplusNVRAM( this );
    
    // The 16-character limit here matches ID$, so a copied id fits ID without exceeding its
    // capacity.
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
    
    ANGLE = new Crestron.Logos.SplusObjects.AnalogInput( ANGLE__AnalogSerialInput__, this );
    m_AnalogInputList.Add( ANGLE__AnalogSerialInput__, ANGLE );
    
    POSITION_FB = new Crestron.Logos.SplusObjects.AnalogOutput( POSITION_FB__AnalogSerialOutput__, this );
    m_AnalogOutputList.Add( POSITION_FB__AnalogSerialOutput__, POSITION_FB );
    
    ANGLE_FB = new Crestron.Logos.SplusObjects.AnalogOutput( ANGLE_FB__AnalogSerialOutput__, this );
    m_AnalogOutputList.Add( ANGLE_FB__AnalogSerialOutput__, ANGLE_FB );
    
    BATTERYLEVEL_FB = new Crestron.Logos.SplusObjects.AnalogOutput( BATTERYLEVEL_FB__AnalogSerialOutput__, this );
    m_AnalogOutputList.Add( BATTERYLEVEL_FB__AnalogSerialOutput__, BATTERYLEVEL_FB );
    
    RSSI_FB = new Crestron.Logos.SplusObjects.AnalogOutput( RSSI_FB__AnalogSerialOutput__, this );
    m_AnalogOutputList.Add( RSSI_FB__AnalogSerialOutput__, RSSI_FB );
    
    // This is a string input, but it takes its index from the analog/serial constant, as the
    // shared numbering above requires.
    ID__DOLLAR__ = new Crestron.Logos.SplusObjects.StringInput( ID__DOLLAR____AnalogSerialInput__, 16, this );
    m_StringInputList.Add( ID__DOLLAR____AnalogSerialInput__, ID__DOLLAR__ );
    
    BATTERYLOWLEVEL = new Crestron.Logos.SplusObjects.UShortParameter( BATTERYLOWLEVEL__Parameter__, this );
    m_ParameterList.Add( BATTERYLOWLEVEL__Parameter__, BATTERYLOWLEVEL );
    
    DEVICEID = new Crestron.Logos.SplusObjects.StringParameter( DEVICEID__Parameter__, this );
    m_ParameterList.Add( DEVICEID__Parameter__, DEVICEID );
    
    
    // Buttons react on push only, and POSITION, ANGLE and ID$ react on change.
    UP.OnDigitalPush.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( UP_OnPush_0, false ) );
    DOWN.OnDigitalPush.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( DOWN_OnPush_1, false ) );
    STOP.OnDigitalPush.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( STOP_OnPush_2, false ) );
    POSITION.OnAnalogChange.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( POSITION_OnChange_3, false ) );
    ANGLE.OnAnalogChange.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( ANGLE_OnChange_4, false ) );
    ID__DOLLAR__.OnSerialChange.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( ID__DOLLAR___OnChange_5, false ) );
    
    // The NVRAM structure declares no members, so nothing is kept across restarts for this module.
    _SplusNVRAM.PopulateCustomAttributeList( true );
    
    NVRAM = _SplusNVRAM;
    
}

public override void LogosSimplSharpInitialize()
{
    // Creates this instance's device object. The static events it raises are subscribed separately
    // in FunctionMain.
    SHADES = new Ixvivia.IxviviaDevice();
    
    
}

public UserModuleClass_IXVIVIA_TWO_WAY_ANGLE ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}

public int IsNull( object obj ){ return (obj == null) ? 1 : 0; }
/// <summary>
/// Static, so one lock is shared by all instances of this module and guards their additions to the
/// shared device events.
/// </summary>
private static CCriticalSection g_criticalSection = new CCriticalSection();

    [SplusStructAttribute(-1, true, false)]
    public class SplusNVRAM : SplusStructureBase
    {
    
        public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
        
    }
    
    /// <summary>
    /// Wraps CEvent so that Reset, Set and Wait report success as 1 or 0 instead of a bool.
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
    /// Wraps CMutex so that WaitForMutex reports success as 1 or 0 instead of a bool.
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
