/*
 * Adds a DPInternational header to each outgoing WCF client request, carrying the calling thread's
 * UI culture name. Replies pass through unchanged.
 */
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.Threading;
using System.ServiceModel;

namespace CYLEDEX
{
    internal class DPMessageInspector : IClientMessageInspector
    {
        public void AfterReceiveReply(ref Message reply, object correlationState)
        {

        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            DPInternational DPLocale = new DPInternational();
            // The culture is read on every request, so a thread that changes culture sends the new
            // name on its next call.
            DPLocale.Locale = Thread.CurrentThread.CurrentUICulture.Name;
            Tracer.Message(string.Format("Locale = {0}", DPLocale.Locale));
            // Passing false for mustUnderstand lets a service that does not recognise this header
            // still process the request.
            MessageHeader header = MessageHeader.CreateHeader(
    "DPInternational",
    "http://www.nortenor.com/2010/03/cyledex",
        DPLocale,
        false);

            request.Headers.Add(header);
            return null;
        }
    }
}
