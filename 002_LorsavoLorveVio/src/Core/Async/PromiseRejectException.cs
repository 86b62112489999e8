/*
 * Exception used by the promise code to carry a rejection; the wrapping constructor keeps the
 * original error as InnerException, which promise handlers unwrap.
 */
using System;

namespace Lorsavo.LorveVio.Core.Async
{
    public class PromiseRejectException : Exception
    {
        public PromiseRejectException(string errorMsg) : base(errorMsg)
        {
        }

        public PromiseRejectException(Exception exceptionToRejectWith)
            : base("<should have been caught by the Promise framework>", exceptionToRejectWith)
        {
        }
    }
}
