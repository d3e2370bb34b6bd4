/*
 * Event arguments that carry one verification result, set in the constructor and read-only for
 * handlers afterwards.
 */
using System;

namespace JaldeMex.Platform.DigitalSignatures.Common
{
    public class VerificationResultUpdateEventArgs : EventArgs
    {
        public VerificationResultUpdateEventArgs(IVerificationResult verificationResult)
        {
            VerificationResult = verificationResult;
        }

        public IVerificationResult VerificationResult { get; private set; }
    }
}
