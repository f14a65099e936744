/*
 * Defines four EventArgs types that carry data for YahooVoiceNetwork events. Each one holds the
 * YahooVoiceNetwork passed in as providerIn, plus a call type and display name, a YahooUser, an
 * integer value, or nothing more. Values are set only by internal constructors and exposed through
 * get-only properties, so code outside the assembly can read them but cannot create these objects
 * or change them.
 */
using System;

namespace BralaNex {
    /// <summary>
    /// Arguments for an incoming call; callType and displayName are stored exactly as passed, with
    /// no range or null checks.
    /// </summary>
    public class YahooVoiceNetworkIncomingCallEventArgs: System.EventArgs {
        internal YahooVoiceNetwork m_provider;
        internal int m_callType;
        internal string m_displayName;
        internal YahooVoiceNetworkIncomingCallEventArgs (YahooVoiceNetwork providerIn, int callType, string displayName ) {
	        m_provider = providerIn;
	        m_callType = callType;
	        m_displayName = displayName;
        }
        public YahooVoiceNetwork provider {
            get {
                return m_provider;
            }
        }
        public int callType {
            get {
                return m_callType;
            }
        }
        public string displayName {
            get {
                return m_displayName;
            }
        }
    }
    /// <summary>
    /// Pairs the network with a YahooUser; userIn is kept as given, including null.
    /// </summary>
    public class YahooVoiceNetworkUserEventArgs: System.EventArgs {
        internal YahooVoiceNetwork m_provider;
        internal YahooUser m_user;
        internal YahooVoiceNetworkUserEventArgs (YahooVoiceNetwork providerIn, YahooUser userIn ) {
	        m_provider = providerIn;
	        m_user = userIn;
        }
        public YahooVoiceNetwork provider {
            get {
                return m_provider;
            }
        }
        public YahooUser user {
            get {
                return m_user;
            }
        }
    }
    /// <summary>
    /// Carries only the network, for events that need no further data.
    /// </summary>
    public class YahooVoiceNetworkEventArgs: System.EventArgs {
        internal YahooVoiceNetwork m_provider;
        internal YahooVoiceNetworkEventArgs (YahooVoiceNetwork providerIn ) {
	        m_provider = providerIn;
        }
        public YahooVoiceNetwork provider {
            get {
                return m_provider;
            }
        }
    }
    /// <summary>
    /// Carries one integer for a speaker event, stored unchanged; its range is not checked here.
    /// </summary>
    public class YahooVoiceNetworkSpeakerEventArgs: System.EventArgs {
        internal YahooVoiceNetwork m_provider;
        internal int m_value;
        internal YahooVoiceNetworkSpeakerEventArgs (YahooVoiceNetwork providerIn, int value ) {
	        m_provider = providerIn;
	        m_value = value;
        }
        public YahooVoiceNetwork provider {
            get {
                return m_provider;
            }
        }
        public int value {
            get {
                return m_value;
            }
        }
    }
}
