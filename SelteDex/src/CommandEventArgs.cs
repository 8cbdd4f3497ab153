/*
 * Event data for a command request: an id, a command name and a parameter string, all set by the
 * only constructor and still freely settable afterward.
 */
using System;

namespace SelteDex
{
    public class CommandEventArgs : EventArgs
    {
        #region Public (Properties)
        public string Id
        {
            get; set;
        }

        public string Command
        {
            get; set;
        }

        public string Params
        {
            get; set;
        }
        #endregion

        #region Constructors
        public CommandEventArgs(string id, string command, string parameters)
        {
            this.Id = id;
            this.Command = command;
            this.Params = parameters;
        }
        #endregion
    }
}
