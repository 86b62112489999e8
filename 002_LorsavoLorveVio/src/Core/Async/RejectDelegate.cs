/*
 * Callback signature for rejecting a promise with the exception that caused it.
 */
using System;

namespace Lorsavo.LorveVio.Core.Async
{
    public delegate void RejectDelegate(Exception error);
}
