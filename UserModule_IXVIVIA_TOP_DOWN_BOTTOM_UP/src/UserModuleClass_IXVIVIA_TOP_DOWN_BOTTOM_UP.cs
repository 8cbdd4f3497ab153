/*
 * Drives one two-rail shade through the Ixvivia driver. Push inputs and the two analog position
 * inputs become PositionTop, PositionBot, StopTop and StopBot calls on SHADES. Each call is
 * addressed by the string in ID and is sent only while ENABLED_FB is nonzero. FunctionMain copies
 * DEVICEID into ID and subscribes to the driver's static UpdateEvent and EnabledEvent. Updates
 * whose Id matches ID are mapped by the SET helpers onto position, open/closed, battery and RSSI
 * outputs. Signals and handlers are bound in LogosSplusInitialize, and SHADES is created in
 * LogosSimplSharpInitialize.
 */
using System;
using Crestron.Logos.SplusObjects;
using Crestron.Logos.SplusLibrary;
using Amib.Threading;
using Crestron.SimplSharp;
namespace UserModule_IXVIVIA_TOP_DOWN_BOTTOM_UP
{
    /// <summary>
    /// S+ module for one top-down/bottom-up shade. Push and analog inputs become rail commands on
    /// SHADES. Driver update events come back as position, open/closed, battery and RSSI feedback
    /// for the device that ID names.
    /// </summary>
    public class UserModuleClass_IXVIVIA_TOP_DOWN_BOTTOM_UP : SplusObject
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of this module. It guards adding
        /// handlers to the static IxviviaDevice events, which all instances subscribe to.
        /// </summary>
        static CCriticalSection g_criticalSection = new CCriticalSection();
        
        /// <summary>
        /// Target of every push and position command, built in LogosSimplSharpInitialize. Feedback
        /// does not come back through this instance. It arrives through static events of its class,
        /// which FunctionMain subscribes to.
        /// </summary>
        Ixvivia.IxviviaDevice SHADES;
        
        /// <summary>
        /// Device id with two jobs: it is the address of every SHADES call and the filter in
        /// ONUPDATEEVENT. It holds up to 16 ASCII characters. It starts as the DEVICEID parameter
        /// in FunctionMain and is replaced each time ID$ changes.
        /// </summary>
        CrestronString ID;
        /// <summary>
        /// Slot indexes, numbered from zero separately for each signal kind, so 0 names TOP_UP,
        /// TOP_POSITION and TOP_UP_FB in three different lists. Analog and string inputs share one
        /// sequence, which is why ID$ is 2, after the two position inputs. LogosSplusInitialize
        /// builds each signal at its constant and keys it into its list by that value, so changing
        /// a constant moves that signal to another slot.
        /// </summary>
        const uint TOP_UP__DigitalInput__ = 0;
        const uint TOP_DOWN__DigitalInput__ = 1;
        const uint TOP_STOP__DigitalInput__ = 2;
        const uint BOTTOM_UP__DigitalInput__ = 3;
        const uint BOTTOM_DOWN__DigitalInput__ = 4;
        const uint BOTTOM_STOP__DigitalInput__ = 5;
        const uint UP__DigitalInput__ = 6;
        const uint DOWN__DigitalInput__ = 7;
        const uint STOP__DigitalInput__ = 8;
        const uint TOP_POSITION__AnalogSerialInput__ = 0;
        const uint BOTTOM_POSITION__AnalogSerialInput__ = 1;
        const uint ID__DOLLAR____AnalogSerialInput__ = 2;
        const uint TOP_UP_FB__DigitalOutput__ = 0;
        const uint TOP_DOWN_FB__DigitalOutput__ = 1;
        const uint BOTTOM_UP_FB__DigitalOutput__ = 2;
        const uint BOTTOM_DOWN_FB__DigitalOutput__ = 3;
        const uint UP_FB__DigitalOutput__ = 4;
        const uint DOWN_FB__DigitalOutput__ = 5;
        const uint BATTERYLOW_FB__DigitalOutput__ = 6;
        const uint ENABLED_FB__DigitalOutput__ = 7;
        const uint TOP_POSITION_FB__AnalogSerialOutput__ = 0;
        const uint TOP_BATTERYLEVEL_FB__AnalogSerialOutput__ = 1;
        const uint BOTTOM_POSITION_FB__AnalogSerialOutput__ = 2;
        const uint BOTTOM_BATTERYLEVEL_FB__AnalogSerialOutput__ = 3;
        const uint RSSI_FB__AnalogSerialOutput__ = 4;
        /// <summary>
        /// The two parameters have their own slot numbers. BATTERYLOWLEVEL is read by
        /// SETBATTERYLOW, and DEVICEID seeds ID in FunctionMain.
        /// </summary>
        const uint BATTERYLOWLEVEL__Parameter__ = 10;
        const uint DEVICEID__Parameter__ = 11;
        
        Crestron.Logos.SplusObjects.DigitalInput TOP_UP;
        Crestron.Logos.SplusObjects.DigitalInput TOP_DOWN;
        Crestron.Logos.SplusObjects.DigitalInput TOP_STOP;
        Crestron.Logos.SplusObjects.DigitalInput BOTTOM_UP;
        Crestron.Logos.SplusObjects.DigitalInput BOTTOM_DOWN;
        Crestron.Logos.SplusObjects.DigitalInput BOTTOM_STOP;
        Crestron.Logos.SplusObjects.DigitalInput UP;
        Crestron.Logos.SplusObjects.DigitalInput DOWN;
        Crestron.Logos.SplusObjects.DigitalInput STOP;
        Crestron.Logos.SplusObjects.AnalogInput TOP_POSITION;
        Crestron.Logos.SplusObjects.AnalogInput BOTTOM_POSITION;
        Crestron.Logos.SplusObjects.StringInput ID__DOLLAR__;
        Crestron.Logos.SplusObjects.DigitalOutput TOP_UP_FB;
        Crestron.Logos.SplusObjects.DigitalOutput TOP_DOWN_FB;
        Crestron.Logos.SplusObjects.DigitalOutput BOTTOM_UP_FB;
        Crestron.Logos.SplusObjects.DigitalOutput BOTTOM_DOWN_FB;
        Crestron.Logos.SplusObjects.DigitalOutput UP_FB;
        Crestron.Logos.SplusObjects.DigitalOutput DOWN_FB;
        Crestron.Logos.SplusObjects.DigitalOutput BATTERYLOW_FB;
        Crestron.Logos.SplusObjects.DigitalOutput ENABLED_FB;
        Crestron.Logos.SplusObjects.AnalogOutput TOP_POSITION_FB;
        Crestron.Logos.SplusObjects.AnalogOutput TOP_BATTERYLEVEL_FB;
        Crestron.Logos.SplusObjects.AnalogOutput BOTTOM_POSITION_FB;
        Crestron.Logos.SplusObjects.AnalogOutput BOTTOM_BATTERYLEVEL_FB;
        Crestron.Logos.SplusObjects.AnalogOutput RSSI_FB;
        UShortParameter BATTERYLOWLEVEL;
        StringParameter DEVICEID;
        /// <summary>
        /// SplusNVRAM declares no fields, so this structure carries no module state.
        /// </summary>
        SplusNVRAM _SplusNVRAM;
        
        /// <summary>
        /// Sets BATTERYLOW_FB to 1 when VALUE is strictly below BATTERYLOWLEVEL, and to 0
        /// otherwise. With the parameter at 20, a level of 19 gives 1 and a level of 20 gives 0. A
        /// parameter of 0 never trips it, because an unsigned VALUE cannot be below 0.
        /// ONUPDATEEVENT passes only the bottom rail's battery level here.
        /// </summary>
        void SETBATTERYLOW (  SplusExecutionContext __context__, ushort VALUE ) 
            { 
            
            __context__.SourceCodeLine = 114;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (BATTERYLOWLEVEL.Value > VALUE ))  ) ) 
                { 
                __context__.SourceCodeLine = 115;
                BATTERYLOW_FB.Value = (ushort) ( 1 ) ; 
                } 
            
            else 
                {
                __context__.SourceCodeLine = 117;
                BATTERYLOW_FB.Value = (ushort) ( 0 ) ; 
                }
            
            
            }
            
        /// <summary>
        /// Drives the whole-shade UP_FB and DOWN_FB pair, which both branches set to opposite
        /// values. DOWN_FB is 1 only when the top rail reports exactly 0 and the bottom rail
        /// exactly 100, the same targets DOWN_OnPush_1 sends. Any other pair shows UP_FB, for
        /// example 0 and 99, or 5 and 100. Each BoolToInt yields 0 or 1, so the &amp; acts as a
        /// logical AND, and both comparisons are always evaluated.
        /// </summary>
        void SETOPENCLOSE (  SplusExecutionContext __context__, ushort TOP , ushort BOTTOM ) 
            { 
            
            __context__.SourceCodeLine = 122;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (TOP == 0) & Functions.BoolToInt (BOTTOM == 100))  ) ) 
                { 
                __context__.SourceCodeLine = 124;
                UP_FB.Value = (ushort) ( 0 ) ; 
                __context__.SourceCodeLine = 125;
                DOWN_FB.Value = (ushort) ( 1 ) ; 
                } 
            
            else 
                {
                __context__.SourceCodeLine = 129;
                UP_FB.Value = (ushort) ( 1 ) ; 
                __context__.SourceCodeLine = 130;
                DOWN_FB.Value = (ushort) ( 0 ) ; 
                }
            
            
            }
            
        /// <summary>
        /// Bottom-rail pair. BOTTOM_DOWN_FB is 1 only at exactly 100, the target BOTTOM_DOWN sends.
        /// A reading of 99, or any other value, shows BOTTOM_UP_FB instead. Each branch clears one
        /// output before setting the other, so this method never leaves both at 1.
        /// </summary>
        void SETBOTTOMOPENCLOSE (  SplusExecutionContext __context__, ushort VALUE ) 
            { 
            
            __context__.SourceCodeLine = 136;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (VALUE == 100))  ) ) 
                { 
                __context__.SourceCodeLine = 138;
                BOTTOM_UP_FB.Value = (ushort) ( 0 ) ; 
                __context__.SourceCodeLine = 139;
                BOTTOM_DOWN_FB.Value = (ushort) ( 1 ) ; 
                } 
            
            else 
                { 
                __context__.SourceCodeLine = 143;
                BOTTOM_DOWN_FB.Value = (ushort) ( 0 ) ; 
                __context__.SourceCodeLine = 144;
                BOTTOM_UP_FB.Value = (ushort) ( 1 ) ; 
                } 
            
            
            }
            
        /// <summary>
        /// Top-rail pair, tested the same way. A top position of exactly 100 sets TOP_DOWN_FB, and
        /// any other value sets TOP_UP_FB. TOP_UP sends 0 and TOP_DOWN sends the bottom rail's last
        /// position, so the top rail shows down here only when it is reported at 100.
        /// </summary>
        void SETTOPOPENCLOSE (  SplusExecutionContext __context__, ushort VALUE ) 
            { 
            
            __context__.SourceCodeLine = 150;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (VALUE == 100))  ) ) 
                { 
                __context__.SourceCodeLine = 152;
                TOP_UP_FB.Value = (ushort) ( 0 ) ; 
                __context__.SourceCodeLine = 153;
                TOP_DOWN_FB.Value = (ushort) ( 1 ) ; 
                } 
            
            else 
                { 
                __context__.SourceCodeLine = 157;
                TOP_DOWN_FB.Value = (ushort) ( 0 ) ; 
                __context__.SourceCodeLine = 158;
                TOP_UP_FB.Value = (ushort) ( 1 ) ; 
                } 
            
            
            }
            
        /// <summary>
        /// Whole-shade up: both rails are sent to 0. Each of the two calls has its own ENABLED_FB
        /// test, so the two commands are gated independently.
        /// </summary>
        object UP_OnPush_0 ( Object __EventInfo__ )
        
            { 
            SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
            try
            {
                // The same frame wraps every signal handler. ObjectCatchHandler receives any
                // exception thrown by a SHADES call, and ObjectFinallyHandler runs in every case.
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 169;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 169;
                    SHADES.PositionTop ( ID.ToString(), (ushort) ( 0 )) ;
                    }
                
                __context__.SourceCodeLine = 170;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 170;
                    SHADES.PositionBot ( ID.ToString(), (ushort) ( 0 )) ;
                    }
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            }
            
        /// <summary>
        /// Whole-shade down: top rail to 0 and bottom rail to 100. That is the exact pair
        /// SETOPENCLOSE reports as DOWN_FB once the driver returns both positions.
        /// </summary>
        object DOWN_OnPush_1 ( Object __EventInfo__ )
        
            { 
            SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 175;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 175;
                    SHADES.PositionTop ( ID.ToString(), (ushort) ( 0 )) ;
                    }
                
                __context__.SourceCodeLine = 176;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 176;
                    SHADES.PositionBot ( ID.ToString(), (ushort) ( 100 )) ;
                    }
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            }
            
        /// <summary>
        /// Stops both rails, top first, each behind its own ENABLED_FB test.
        /// </summary>
        object STOP_OnPush_2 ( Object __EventInfo__ )
        
            { 
            SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 181;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 181;
                    SHADES.StopTop ( ID.ToString()) ;
                    }
                
                __context__.SourceCodeLine = 182;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 182;
                    SHADES.StopBot ( ID.ToString()) ;
                    }
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            }
            
        /// <summary>
        /// Top rail to 0. The trace runs before the enabled test, so a push made while disabled is
        /// still logged, with [0] in the first field.
        /// </summary>
        object TOP_UP_OnPush_3 ( Object __EventInfo__ )
        
            { 
            SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 187;
                Trace( "[{0:d}] Sending Top Up to {1}", (ushort)( ENABLED_FB .Value ) , ID ) ; 
                __context__.SourceCodeLine = 189;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 189;
                    SHADES.PositionTop ( ID.ToString(), (ushort) ( 0 )) ;
                    }
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            }
            
        /// <summary>
        /// Lowers the top rail to meet the bottom one. The target is BOTTOM_POSITION_FB, the bottom
        /// position last written by ONUPDATEEVENT, not the BOTTOM_POSITION input. With the bottom
        /// rail reported at 60, this sends PositionTop(id, 60).
        /// </summary>
        object TOP_DOWN_OnPush_4 ( Object __EventInfo__ )
        
            { 
            SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 193;
                Trace( "[{0:d}] Sending Top Down to {1}", (ushort)( ENABLED_FB .Value ) , ID ) ; 
                __context__.SourceCodeLine = 195;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 195;
                    SHADES.PositionTop ( ID.ToString(), (ushort)( BOTTOM_POSITION_FB.Value )) ;
                    }
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            }
            
        /// <summary>
        /// Stops the top rail alone; no bottom command is sent.
        /// </summary>
        object TOP_STOP_OnPush_5 ( Object __EventInfo__ )
        
            { 
            SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 200;
                Trace( "[{0:d}] Sending Top Stop to {1}", (ushort)( ENABLED_FB .Value ) , ID ) ; 
                __context__.SourceCodeLine = 201;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 201;
                    SHADES.StopTop ( ID.ToString()) ;
                    }
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            }
            
        /// <summary>
        /// Raises the bottom rail to meet the top one, using TOP_POSITION_FB from the last matching
        /// update. With the top rail reported at 30, this sends PositionBot(id, 30).
        /// </summary>
        object BOTTOM_UP_OnPush_6 ( Object __EventInfo__ )
        
            { 
            SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 206;
                Trace( "[{0:d}] Sending Bottom Up to {1}", (ushort)( ENABLED_FB .Value ) , ID ) ; 
                __context__.SourceCodeLine = 208;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 208;
                    SHADES.PositionBot ( ID.ToString(), (ushort)( TOP_POSITION_FB.Value )) ;
                    }
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            }
            
        /// <summary>
        /// Bottom rail to 100, the value SETBOTTOMOPENCLOSE treats as down.
        /// </summary>
        object BOTTOM_DOWN_OnPush_7 ( Object __EventInfo__ )
        
            { 
            SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 213;
                Trace( "[{0:d}] Sending Bottom Down to {1}", (ushort)( ENABLED_FB .Value ) , ID ) ; 
                __context__.SourceCodeLine = 215;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 215;
                    SHADES.PositionBot ( ID.ToString(), (ushort) ( 100 )) ;
                    }
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            }
            
        /// <summary>
        /// Stops the bottom rail alone; no top command is sent.
        /// </summary>
        object BOTTOM_STOP_OnPush_8 ( Object __EventInfo__ )
        
            { 
            SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 220;
                Trace( "[{0:d}] Sending Bottom Stop to {1}", (ushort)( ENABLED_FB .Value ) , ID ) ; 
                __context__.SourceCodeLine = 221;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 221;
                    SHADES.StopBot ( ID.ToString()) ;
                    }
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            }
            
        /// <summary>
        /// Forwards each new TOP_POSITION value to the top rail as given, with no scaling or
        /// clamping. The same ENABLED_FB gate applies as for the push handlers.
        /// </summary>
        object TOP_POSITION_OnChange_9 ( Object __EventInfo__ )
        
            { 
            SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 226;
                Trace( "[{0:d}] Sending Top Position of {1:d} to {2}", (ushort)( ENABLED_FB .Value ) , (ushort)( TOP_POSITION  .UshortValue ) , ID ) ; 
                __context__.SourceCodeLine = 227;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 227;
                    SHADES.PositionTop ( ID.ToString(), (ushort)( TOP_POSITION  .UshortValue )) ;
                    }
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            }
            
        /// <summary>
        /// Forwards each new BOTTOM_POSITION value to the bottom rail as given, with no scaling or
        /// clamping.
        /// </summary>
        object BOTTOM_POSITION_OnChange_10 ( Object __EventInfo__ )
        
            { 
            SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 232;
                Trace( "[{0:d}] Sending Bottom Position of {1:d} to {2}", (ushort)( ENABLED_FB .Value ) , (ushort)( BOTTOM_POSITION  .UshortValue ) , ID ) ; 
                __context__.SourceCodeLine = 233;
                if ( Functions.TestForTrue  ( ENABLED_FB  .Value ) ) 
                    {
                    __context__.SourceCodeLine = 233;
                    SHADES.PositionBot ( ID.ToString(), (ushort)( BOTTOM_POSITION  .UshortValue )) ;
                    }
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            }
            
        /// <summary>
        /// Changes the id used for outgoing commands and for matching incoming updates.
        /// </summary>
        object ID__DOLLAR___OnChange_11 ( Object __EventInfo__ )
        
            { 
            SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 238;
                Trace( "Using {0} as the device id", ID__DOLLAR__ ) ; 
                __context__.SourceCodeLine = 239;
                // After this copy, commands and update matching use the new id from the next event
                // on. No output is cleared or re-sent, so feedback keeps its previous values until
                // an update with the new id arrives.
                ID  .UpdateValue ( ID__DOLLAR__  ) ; 
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            }
            
        /// <summary>
        /// Copies the driver's enabled state into ENABLED_FB, which gates every command handler.
        /// There is no id test, so every subscribed instance of this module takes the same state.
        /// This method has no catch block. An exception raised here goes back to the code that
        /// raised the event, after ObjectFinallyHandler runs.
        /// </summary>
        public void ONENABLEDEVENT ( object __sender__ )
        {
        Ixvivia.EnabledEventArgs ___arg = (Ixvivia.EnabledEventArgs)__sender__;
        try
        {
            SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
            __context__.SourceCodeLine = 244;
            ENABLED_FB  .Value = (ushort) ( ___arg.State ) ; 
            
            
        }
            finally
        {
            ObjectFinallyHandler();
        }
        }
            
        /// <summary>
        /// Maps one driver response onto all feedback outputs. UpdateEvent is static, so every
        /// instance receives every device's updates and relies on the id test below to skip the
        /// others. The order of writes is: RSSI, then each rail's position followed by its
        /// open/closed pair, then the combined pair, then both battery levels and the low flag.
        /// Example: T=0 and B=100 leave TOP_UP_FB, BOTTOM_DOWN_FB and DOWN_FB at 1.
        /// </summary>
        public void ONUPDATEEVENT ( object __sender__ )
        {
        Ixvivia.ResponseEventArgs ___arg = (Ixvivia.ResponseEventArgs)__sender__;
        try
        {
            SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
            __context__.SourceCodeLine = 249;
            Trace( "UpdateEvent - {0}", ___arg.Id ) ; 
            __context__.SourceCodeLine = 250;
            // The comparison is against the runtime ID, so a device set through ID$ gets its
            // feedback.
            if ( Functions.TestForTrue  ( Functions.BoolToInt ( ___arg .Id  != ID ))  ) 
                {
                __context__.SourceCodeLine = 250;
                // A mismatch returns before any output is written, leaving all feedback as it was.
                return ; 
                }
            
            __context__.SourceCodeLine = 252;
            // RSSI, positions and battery levels are cast to ushort with no scaling.
            RSSI_FB  .Value = (ushort) ( ___arg.Response.Rssi ) ; 
            __context__.SourceCodeLine = 254;
            Trace( "CurrentPosition_T - {0:d}", (ushort)( ___arg.Response.CurrentPosition_T ) ) ; 
            __context__.SourceCodeLine = 255;
            // This output is also the target that BOTTOM_UP reads, just as BOTTOM_POSITION_FB
            // below is the target TOP_DOWN reads. Both pushes therefore move toward the last
            // reported position.
            TOP_POSITION_FB  .Value = (ushort) ( ___arg.Response.CurrentPosition_T ) ; 
            __context__.SourceCodeLine = 256;
            SETTOPOPENCLOSE ( __context__ , (ushort)( ___arg.Response.CurrentPosition_T )) ; 
            __context__.SourceCodeLine = 258;
            Trace( "CurrentPosition_B - {0:d}", (ushort)( ___arg.Response.CurrentPosition_B ) ) ; 
            __context__.SourceCodeLine = 259;
            BOTTOM_POSITION_FB  .Value = (ushort) ( ___arg.Response.CurrentPosition_B ) ; 
            __context__.SourceCodeLine = 260;
            SETBOTTOMOPENCLOSE ( __context__ , (ushort)( ___arg.Response.CurrentPosition_B )) ; 
            __context__.SourceCodeLine = 262;
            SETOPENCLOSE ( __context__ , (ushort)( ___arg.Response.CurrentPosition_T ) , (ushort)( ___arg.Response.CurrentPosition_B )) ; 
            __context__.SourceCodeLine = 264;
            TOP_BATTERYLEVEL_FB  .Value = (ushort) ( ___arg.Response.BatteryLevel_T ) ; 
            __context__.SourceCodeLine = 265;
            BOTTOM_BATTERYLEVEL_FB  .Value = (ushort) ( ___arg.Response.BatteryLevel_B ) ; 
            __context__.SourceCodeLine = 266;
            // Only the bottom battery level feeds the low flag. A low top battery shows on
            // TOP_BATTERYLEVEL_FB but does not change BATTERYLOW_FB.
            SETBATTERYLOW ( __context__ , (ushort)( ___arg.Response.BatteryLevel_B )) ; 
            
            
        }
            finally
        {
            ObjectFinallyHandler();
        }
        }
            
        /// <summary>
        /// Waits for initialization, seeds ID from DEVICEID, and then adds the two handlers. ID is
        /// set before subscribing, so updates are filtered by the configured id from the first one
        /// onward.
        /// </summary>
        public override object FunctionMain (  object __obj__ ) 
            { 
            try
            {
                SplusExecutionContext __context__ = SplusFunctionMainStartCode();
                __context__.SourceCodeLine = 276;
                WaitForInitializationComplete ( ) ; 
                __context__.SourceCodeLine = 277;
                ID  .UpdateValue ( DEVICEID  ) ; 
                __context__.SourceCodeLine = 278;
                // The static lock is shared by all instances, so their FunctionMain runs add
                // handlers to the static events one at a time. No handler is removed anywhere in
                // this class.
                g_criticalSection.Enter();
                try { Ixvivia.IxviviaDevice.UpdateEvent += new Ixvivia.IxviviaDevice.UpdateEventHandler(ONUPDATEEVENT); }
                finally { g_criticalSection.Leave(); }
                __context__.SourceCodeLine = 279;
                g_criticalSection.Enter();
                try { Ixvivia.IxviviaDevice.EnabledEvent += new Ixvivia.IxviviaDevice.EnabledEventHandler(ONENABLEDEVENT); }
                finally { g_criticalSection.Leave(); }
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(); }
            return __obj__;
            
        }
        
    /// <summary>
    /// Builds each signal at its slot constant and adds it to the framework list for its kind. It
    /// then attaches the handlers, passing false for every one. No handler is attached for
    /// releases.
    /// </summary>
    public override void LogosSplusInitialize()
    {
        // Only ResolveHostName from this SocketInfo is kept, assigned to InitialParametersClass.
        SocketInfo __socketinfo__ = new SocketInfo( 1, this );
        InitialParametersClass.ResolveHostName = __socketinfo__.ResolveHostName;
        _SplusNVRAM = new SplusNVRAM( this );
        
        // ID holds up to 16 ASCII characters, the same capacity as the ID$ string input created
        // below. A full-length ID$ therefore fits when copied.
        ID  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 16, this );
        TOP_UP = new DigitalInput( TOP_UP__DigitalInput__, this );
        m_DigitalInputList.Add( TOP_UP__DigitalInput__, TOP_UP );
        
        TOP_DOWN = new DigitalInput( TOP_DOWN__DigitalInput__, this );
        m_DigitalInputList.Add( TOP_DOWN__DigitalInput__, TOP_DOWN );
        
        TOP_STOP = new DigitalInput( TOP_STOP__DigitalInput__, this );
        m_DigitalInputList.Add( TOP_STOP__DigitalInput__, TOP_STOP );
        
        BOTTOM_UP = new DigitalInput( BOTTOM_UP__DigitalInput__, this );
        m_DigitalInputList.Add( BOTTOM_UP__DigitalInput__, BOTTOM_UP );
        
        BOTTOM_DOWN = new DigitalInput( BOTTOM_DOWN__DigitalInput__, this );
        m_DigitalInputList.Add( BOTTOM_DOWN__DigitalInput__, BOTTOM_DOWN );
        
        BOTTOM_STOP = new DigitalInput( BOTTOM_STOP__DigitalInput__, this );
        m_DigitalInputList.Add( BOTTOM_STOP__DigitalInput__, BOTTOM_STOP );
        
        UP = new DigitalInput( UP__DigitalInput__, this );
        m_DigitalInputList.Add( UP__DigitalInput__, UP );
        
        DOWN = new DigitalInput( DOWN__DigitalInput__, this );
        m_DigitalInputList.Add( DOWN__DigitalInput__, DOWN );
        
        STOP = new DigitalInput( STOP__DigitalInput__, this );
        m_DigitalInputList.Add( STOP__DigitalInput__, STOP );
        
        TOP_UP_FB = new DigitalOutput( TOP_UP_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( TOP_UP_FB__DigitalOutput__, TOP_UP_FB );
        
        TOP_DOWN_FB = new DigitalOutput( TOP_DOWN_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( TOP_DOWN_FB__DigitalOutput__, TOP_DOWN_FB );
        
        BOTTOM_UP_FB = new DigitalOutput( BOTTOM_UP_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( BOTTOM_UP_FB__DigitalOutput__, BOTTOM_UP_FB );
        
        BOTTOM_DOWN_FB = new DigitalOutput( BOTTOM_DOWN_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( BOTTOM_DOWN_FB__DigitalOutput__, BOTTOM_DOWN_FB );
        
        UP_FB = new DigitalOutput( UP_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( UP_FB__DigitalOutput__, UP_FB );
        
        DOWN_FB = new DigitalOutput( DOWN_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( DOWN_FB__DigitalOutput__, DOWN_FB );
        
        BATTERYLOW_FB = new DigitalOutput( BATTERYLOW_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( BATTERYLOW_FB__DigitalOutput__, BATTERYLOW_FB );
        
        ENABLED_FB = new DigitalOutput( ENABLED_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( ENABLED_FB__DigitalOutput__, ENABLED_FB );
        
        TOP_POSITION = new AnalogInput( TOP_POSITION__AnalogSerialInput__, this );
        m_AnalogInputList.Add( TOP_POSITION__AnalogSerialInput__, TOP_POSITION );
        
        BOTTOM_POSITION = new AnalogInput( BOTTOM_POSITION__AnalogSerialInput__, this );
        m_AnalogInputList.Add( BOTTOM_POSITION__AnalogSerialInput__, BOTTOM_POSITION );
        
        TOP_POSITION_FB = new AnalogOutput( TOP_POSITION_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( TOP_POSITION_FB__AnalogSerialOutput__, TOP_POSITION_FB );
        
        TOP_BATTERYLEVEL_FB = new AnalogOutput( TOP_BATTERYLEVEL_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( TOP_BATTERYLEVEL_FB__AnalogSerialOutput__, TOP_BATTERYLEVEL_FB );
        
        BOTTOM_POSITION_FB = new AnalogOutput( BOTTOM_POSITION_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( BOTTOM_POSITION_FB__AnalogSerialOutput__, BOTTOM_POSITION_FB );
        
        BOTTOM_BATTERYLEVEL_FB = new AnalogOutput( BOTTOM_BATTERYLEVEL_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( BOTTOM_BATTERYLEVEL_FB__AnalogSerialOutput__, BOTTOM_BATTERYLEVEL_FB );
        
        RSSI_FB = new AnalogOutput( RSSI_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( RSSI_FB__AnalogSerialOutput__, RSSI_FB );
        
        ID__DOLLAR__ = new StringInput( ID__DOLLAR____AnalogSerialInput__, 16, this );
        m_StringInputList.Add( ID__DOLLAR____AnalogSerialInput__, ID__DOLLAR__ );
        
        BATTERYLOWLEVEL = new UShortParameter( BATTERYLOWLEVEL__Parameter__, this );
        m_ParameterList.Add( BATTERYLOWLEVEL__Parameter__, BATTERYLOWLEVEL );
        
        DEVICEID = new StringParameter( DEVICEID__Parameter__, this );
        m_ParameterList.Add( DEVICEID__Parameter__, DEVICEID );
        
        
        // OnDigitalPush handlers run on presses only. The analog and serial handlers run on each
        // value change.
        UP.OnDigitalPush.Add( new InputChangeHandlerWrapper( UP_OnPush_0, false ) );
        DOWN.OnDigitalPush.Add( new InputChangeHandlerWrapper( DOWN_OnPush_1, false ) );
        STOP.OnDigitalPush.Add( new InputChangeHandlerWrapper( STOP_OnPush_2, false ) );
        TOP_UP.OnDigitalPush.Add( new InputChangeHandlerWrapper( TOP_UP_OnPush_3, false ) );
        TOP_DOWN.OnDigitalPush.Add( new InputChangeHandlerWrapper( TOP_DOWN_OnPush_4, false ) );
        TOP_STOP.OnDigitalPush.Add( new InputChangeHandlerWrapper( TOP_STOP_OnPush_5, false ) );
        BOTTOM_UP.OnDigitalPush.Add( new InputChangeHandlerWrapper( BOTTOM_UP_OnPush_6, false ) );
        BOTTOM_DOWN.OnDigitalPush.Add( new InputChangeHandlerWrapper( BOTTOM_DOWN_OnPush_7, false ) );
        BOTTOM_STOP.OnDigitalPush.Add( new InputChangeHandlerWrapper( BOTTOM_STOP_OnPush_8, false ) );
        TOP_POSITION.OnAnalogChange.Add( new InputChangeHandlerWrapper( TOP_POSITION_OnChange_9, false ) );
        BOTTOM_POSITION.OnAnalogChange.Add( new InputChangeHandlerWrapper( BOTTOM_POSITION_OnChange_10, false ) );
        ID__DOLLAR__.OnSerialChange.Add( new InputChangeHandlerWrapper( ID__DOLLAR___OnChange_11, false ) );
        // The fieldless NVRAM structure is populated and handed to the base class's NVRAM
        // property.
        _SplusNVRAM.PopulateCustomAttributeList( true );
        
        NVRAM = _SplusNVRAM;
        
    }
    
    /// <summary>
    /// Creates the command object the push and change handlers call. Feedback does not come through
    /// it; it arrives through static events.
    /// </summary>
    public override void LogosSimplSharpInitialize()
    {
        
        SHADES = new Ixvivia.IxviviaDevice();
        
    }
    
    /// <summary>
    /// Passes the instance name, reference id and string encoding to SplusObject. All signal setup
    /// happens in the initialize overrides.
    /// </summary>
    public UserModuleClass_IXVIVIA_TOP_DOWN_BOTTOM_UP ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType )
    {
    }
    
    /// <summary>
    /// Returns 1 for null and 0 otherwise, an integer result in place of a bool.
    /// </summary>
    public int IsNull( object obj ){ return (obj == null) ? 1 : 0; }
    
    [SplusStructAttribute(-1, true, false)]
    public class SplusNVRAM : SplusStructureBase
    {
    
        /// <summary>
        /// Binds the structure to its owning module through the base constructor.
        /// </summary>
        public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
        
        
    }
    
/// <summary>
/// Event wrapper whose methods return 1 or 0 in place of the base class's bool results.
/// </summary>
public class __CEvent__ : CEvent
{
    public __CEvent__() {}
    
        public void Close()
        {
            base.Close();
        }
        
        /// <summary>
        /// Returns 1 when the base Reset returns true, otherwise 0.
        /// </summary>
        public new Int32 Reset()
        {
            return base.Reset() ? 1 : 0;
            
        }
        
        /// <returns>0 if it fails, 1 if it succeeds.</returns>
        public new Int32 Set()
        {
            return base.Set() ? 1 : 0;
            
        }
        
        /// <summary>
        /// Returns 1 when the base Wait returns true within timeOutInMs milliseconds, otherwise 0.
        /// </summary>
        public new Int32 Wait(Int32 timeOutInMs)
        {
            return base.Wait(timeOutInMs) ? 1 : 0;
            
        }
        
    }
    
/// <summary>
/// Mutex wrapper with the same bool-to-int mapping; Close and ReleaseMutex call straight through to
/// the base class.
/// </summary>
public class __CMutex__ : CMutex
{
    public __CMutex__() {}
    
        public void Close()
        {
            base.Close();
        }
        
        public new void ReleaseMutex()
        {
            base.ReleaseMutex();
        }
        
        /// <returns>0 if it fails, 1 if it succeeds.</returns>
        public new Int32 WaitForMutex()
        {
            return base.WaitForMutex() ? 1 : 0;
            
        }
        
    }
    
}

}
