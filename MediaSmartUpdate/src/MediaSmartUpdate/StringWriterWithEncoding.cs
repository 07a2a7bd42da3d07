/*
 * Lets a StringWriter report a chosen encoding, so an XmlTextWriter over it names that encoding in
 * the XML declaration.
 */
using System.IO;
using System.Text;

namespace MediaSmartUpdate
{
	/// <summary>
	/// StringWriter that reports the given encoding.
	/// </summary>
	public class StringWriterWithEncoding : StringWriter {

		// Inputs: StringBuilder to store results, Encoding to use
		public StringWriterWithEncoding( StringBuilder sb, System.Text.Encoding encoding) : base(sb) {
			this.encoding= encoding;
		}

		private Encoding encoding;
		public override Encoding Encoding  
		{
			get {
				return encoding;
			}
		}
	}
}
