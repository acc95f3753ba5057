using System.Diagnostics;

namespace CYLEDEX
{
    // Summary:
    // Provides normalized text line trace interface.
    //
    public class DPTraceListener : TextWriterTraceListener
    {
        // Summary:
        // Creates a trace listener for a specific file.
        //
        public DPTraceListener(string path) :
            base(new DPTraceFileStream(path))
        {
        }

        // Summary:
        // Provides make-up text write functionality.
        //
        // Remarks:
        // To make the logs normalized, this override does not output
        // without a line termination character. All the information written
        // without a line termination character is ignored.
        //
        override public void Write(string message)
        {
        }

        // Summary:
        // Provides text write functionality.
        //
        // Remarks:
        // The method removes the distinction between the errors and
        // regular messages prefixed with appropriate designation characters.
        // The method also marks exceptions resulted from a method returning
        // negative HRESULT values.
        //
        override public void WriteLine(string message)
        {
            // A null message writes nothing at all.
            if (message == null)
                return;

            string text = null;
            // The first three characters choose the record type and the marker is replaced: "<!>-5
            // x" becomes "E-5 x". Any other message, including ones shorter than three characters,
            // is kept whole behind "U". The leading character becomes the record's type byte in
            // the file stream.
            if (message.Length >= 3)
            {
                string sig = message.Substring(0, 3);
                switch (sig)
                {
                    case "<>>":
                        text = ">" + message.Substring(3);
                        break;
                    case "<<>":
                        text = "<" + message.Substring(3);
                        break;
                    case "<!>":
                        text = "E" + message.Substring(3);
                        break;
                    default:
                        text = "U" + message;   // user message -- unchanged
                        break;
                }
            }
            else
            {
                text = "U" + message;   // user message -- unchanged
            }

            // Write the log entry
            base.Write(text);

            // Make sure that we don't lose data in multithreading situations
            Flush();
        }
    }
}
