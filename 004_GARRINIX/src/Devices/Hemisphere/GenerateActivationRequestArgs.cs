/*
 * Carries the subject and body of an activation-request email, which the subscription page builds
 * and raises through the receiver's event.
 */
using System;

namespace GARRINIX.Devices.Hemisphere
{
    public class GenerateActivationRequestArgs : EventArgs
    {
        public string EmailSubject { get; }

        public string EmailBody { get; }


        public GenerateActivationRequestArgs(string emailSubject, string emailBody)
        {
            EmailSubject = emailSubject;
            EmailBody = emailBody;
        }
    }
}
