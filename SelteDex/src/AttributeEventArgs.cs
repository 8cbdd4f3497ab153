using System;

namespace SelteDex
{
    /// <summary>
    /// Event data carrying one attribute change as strings, tying a device id and attribute id to
    /// the new value. The parameterless constructor leaves all three properties null until they are
    /// set.
    /// </summary>
    public class AttributeEventArgs : EventArgs
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        /// <value>
        /// The device id.
        /// </value>
        public string DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the attribute id.
        /// </summary>
        /// <value>
        /// The attribute id.
        /// </value>
        public string AttributeId { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeEventArgs"/> class.
        /// </summary>
        public AttributeEventArgs() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeEventArgs"/> class.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="attributeId">The attribute identifier.</param>
        /// <param name="value">The value.</param>
        public AttributeEventArgs(string deviceId, string attributeId, string value)
        {
            // Values are stored as given; null or empty ids are not rejected here, so consumers
            // must handle them.
            this.DeviceId = deviceId;
            this.AttributeId = attributeId;
            this.Value = value;
        }
        #endregion
    }
}
