/*
 * Serializable logger settings: a list of channel names kept under the JSON array "suppress", with
 * each item an object holding a "channel" string. Logger loads these settings at startup and
 * passes them to NILogger.setConfig.
 */
using System.Collections.Generic;
using ni.utils.log;

namespace Events {
    public class SuppressedChannel : ni.serialization.ISerializable {
        public string Channel;

        public SuppressedChannel(string channel) {
            this.Channel = channel;
        }

        public void serialize(ni.serialization.JsonSerializer serializer) {
            serializer.add("channel", Channel);
        }
        public void unSerialize(ni.serialization.JsonSerializer serializer) {
            // A missing "channel" value becomes an empty string.
            Channel = serializer.getString("channel", string.Empty);
        }
    }

    public class LoggerConfig : ni.serialization.ISerializable {
        public List<SuppressedChannel> Channels = new List<SuppressedChannel>();
        public void serialize(ni.serialization.JsonSerializer serializer) {
            ni.serialization.JsonSerializer.Array arr = serializer.addArray("suppress", null);
            foreach (SuppressedChannel suppress in Channels) {
                suppress.serialize(arr.addItem());
            }
        }

        /// <summary>
        /// Items are appended to Channels rather than replacing them, so calling this twice on one
        /// instance duplicates the entries.
        /// </summary>
        public void unSerialize(ni.serialization.JsonSerializer serializer) {
            ni.serialization.JsonSerializer.Array arr = serializer.getArray("suppress");
            for (int i = 0; i < arr.size(); i++) {
                ni.serialization.JsonSerializer serializerLogMode = arr.getItem(i);
                this.Channels.Add(new SuppressedChannel(serializerLogMode.getString("channel", string.Empty)));
            }
        }
    }
}
