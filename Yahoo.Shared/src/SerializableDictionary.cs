using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Yahoo.Shared
{
	/// <summary>
	/// Provides a XmlSerializable <see cref="System.Collections.Generic.Dictionary"/> container class.
	/// </summary>
	/// <typeparam name="TKey">Key Type</typeparam>
	/// <typeparam name="TValue">Value Type</typeparam>
	///<remarks>
	/// !Important!
	/// When defining properties, use one of these tags: 
	///	[XmlArray("name", Type = typeof(PasswordDictionary))] or 
	///	[XmlElement("name", Type = typeof(PasswordDictionary))]
	///	othewise the property will not be serialized.
	///</remarks>
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
	{
		/// <summary>
		/// The layout is &lt;i&gt;&lt;k&gt;key&lt;/k&gt;&lt;v&gt;value&lt;/v&gt;&lt;/i&gt; for each
		/// entry, and ReadXml expects exactly these names.
		/// </summary>
		public void WriteXml(System.Xml.XmlWriter writer)
		{
			TValue val;
			foreach (TKey key in this.Keys) {
				if (this.TryGetValue(key, out val)) {
					// write out item
					writer.WriteStartElement("i");
					// write out key
					writer.WriteStartElement("k");
					KeySerializer.Serialize(writer, key);
					writer.WriteEndElement();

					// write out value
					writer.WriteStartElement("v");
					ValueSerializer.Serialize(writer, val);
					writer.WriteEndElement();

					writer.WriteEndElement();
				}
			} // foreach key
		}
		public void ReadXml(System.Xml.XmlReader reader)
		{
			TKey key = default(TKey);
			TValue val = default(TValue);
			string name = "";

			// This must be checked before Read: an empty element has no end tag, so the loop below
			// would read past the parent.
			bool wasEmpty = reader.IsEmptyElement;
			reader.Read();
			if (wasEmpty) {
				return;
			}
			// The loop runs until the end tag of the dictionary element. Any other element is
			// stepped over, but only if it has no child nodes.
			while (reader.NodeType != System.Xml.XmlNodeType.EndElement) {
				// read the item node start
				name = reader.Name;
				reader.ReadStartElement();

				if (name == "i") {
					// read until we reach the end element of this item
					while (reader.NodeType != System.Xml.XmlNodeType.EndElement) {
						// read the key or value in this
						reader.MoveToContent();
						name = reader.Name;
						reader.ReadStartElement();
						switch (name) {
							case "k":
								// Key and value keep their values from the previous item, so an
								// item with no <k> or <v> reuses them. A duplicate key overwrites
								// the earlier entry instead of throwing.
								key = (TKey)KeySerializer.Deserialize(reader);
								break;
							case "v":
								val = (TValue)ValueSerializer.Deserialize(reader);
								break;
							default:
								break;
						}						
						reader.ReadEndElement();
					}
					// set the values
					this[key] = val;
				}

				reader.ReadEndElement();
			}
			// the dictionary's own end tag
			reader.ReadEndElement();
		}

		public XmlSchema GetSchema()
		{
			// Returning null here is the usual IXmlSerializable convention.
			return null;
		}

		/// <summary>
		/// The serializers are built on first use and then cached for each instance, because
		/// constructing an XmlSerializer is costly.
		/// </summary>
		private XmlSerializer _keySerializer;
		private XmlSerializer _valueSerializer;
		protected XmlSerializer KeySerializer
		{
			get {
				if (_keySerializer == null) {
					_keySerializer = new XmlSerializer(typeof(TKey));
				}
				return _keySerializer;
			}
		}
		protected XmlSerializer ValueSerializer
		{
			get {
				if (_valueSerializer == null) {
					_valueSerializer = new XmlSerializer(typeof(TValue));
				}
				return _valueSerializer;
			}
		}
	}
}
