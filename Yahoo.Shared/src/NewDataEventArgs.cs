using System;

namespace Yahoo.Shared
{
    /// <summary>
    /// Event arguement for when new data is available
    /// </summary>
    public class NewDataEventArgs : EventArgs
    {
        #region member variables
        /// <summary>
        /// Byte array of the new data
        /// </summary>
        private Byte[] _data;
        #endregion
        #region constructor
        /// <summary>
        /// Constructor for the NewDataEventArgs
        /// </summary>
        /// <param name="data">The new data</param>
        public NewDataEventArgs(byte[] data)
        {
            // The array is stored as given, not copied, so the caller's later changes show through
            // Data. Null is not rejected and reaches receivers as is.
            Data = data;
        }
        #endregion
        #region properties
        /// <summary>
        /// Gets the new data
        /// </summary>
        public Byte[] Data { get { return _data; } protected set { _data = value; } }
        #endregion
    }
}
