using System;
using System.Runtime.InteropServices;

namespace BralaNex
{
    #region ContentType Class

    /// <summary>
    /// Content type class.
    /// </summary>
    public class ContentType : IContentType, IDisposable
    {
        #region data members
        private static string m_InvalidContentType = "Invalid";
        private readonly CContentType m_pImpl;
        #endregion data members

        #region public interface
        /// <summary>
        /// Returns string type content type id.
        /// </summary>
        public static string InvalidContentType
        {
            get { return m_InvalidContentType; }
        }

        public void ReserveSlot()
        {
        }
        #endregion public interface

        #region Dispose Pattern
        /// <summary>
        /// The flag is marshalled as a single byte when called through interop.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing) 
        {
            // Only an explicit Dispose releases the native content type; a call with false
            // releases nothing here.
            if(bDisposing)
            {
                // The empty try leaves the release in a finally block, which the runtime does not
                // cut short with a thread abort, so the native object is still released.
                try
                {
                }
                finally
                {
                    ((IDisposable)m_pImpl).Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Resources are already released, so the finalizer run is skipped.
            GC.SuppressFinalize(this);
        }
        #endregion
    }

    #endregion ContentType Class

    #region ContentManager Wrapper

    /// <summary>
    /// Class to wrap Content Manager in PELRAREX Automation
    /// </summary>
    partial class ContentManagerWrapper : IContentManager, IDisposable
    {
        #region data members
        private readonly CContentManager m_instance;
        #endregion data members

        #region public interface

		/// <summary>
        /// This is an overloaded version of the actual initialize call that passes an empty patch key.
        /// </summary>
		/// <param name="server">
        /// Takes a reference to a string such as "http://content.example:8080/va/
		/// </param>
		/// <param name="username">
        /// Takes the username of the authenticated user
        /// </param>
        /// <param name="region">
        /// Takes the two letter code associated with the regions that should be synched
        /// </param>
		/// <param name="os">
        /// Takes the operating system which prepends the server to create the download url.
        /// </param>
		/// <param name="version">
        /// Takes the version which will be used to synch the controllers that are installed in the device
        /// </param>
		/// <param name="cacheCryptoKey">
        /// Takes the 16 byte ASCII character, string cacheCryptoKey used to encrypt the sql database installed in the device
        /// </param>
		public virtual YCPError initialize(string server, string username, string region, string os, string version, string cacheCryptoKey)
		{
			// Forwards to the seven-argument overload with an empty patch key.
			return initialize(server, username, region, os, version, cacheCryptoKey, "");
		}
		
		/// <summary>
		/// This is an overloaded version of the actual initialize call that passes empty keys.
		/// </summary>
		public virtual YCPError initialize(string server, string username, string region, string os, string version)
		{
			// Both cache keys are passed as empty strings.
			string cacheCryptoKey = "";
			string patchcacheCryptoKey = "";
		   	return initialize(server, username, region, os, version, cacheCryptoKey, patchcacheCryptoKey);
		}

        public void ReserveHook()
        {
        }
		#endregion public interface

        #region Dispose Pattern
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing) 
        {
            // Only an explicit Dispose releases the native manager; a call with false releases
            // nothing.
            if(bDisposing)
            {
                // The release sits in a finally block, which a thread abort does not interrupt.
                try
                {
                }
                finally
                {
                    ((IDisposable)m_instance).Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Resources are already released, so the finalizer run is skipped.
            GC.SuppressFinalize(this);
        }
        #endregion

    }

    #endregion ContentManager Wrapper
}
