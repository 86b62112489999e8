using System;

namespace Lorsavo.LorveVio.Core.Tracker
{
    public class TrackerTargetEventArgs : EventArgs
    {
      /// <summary>
      /// The identifier of the found target.
      /// </summary>
      /// <value>
      /// The identifier of the target found.
      /// </value>
      public string TargetId { get; internal set; }

      /// <summary>
      /// The name of the found target.
      /// </summary>
      /// <value>
      /// The name of the target found.
      /// </value>
      public string TargetName { get; internal set; }

      /// <summary>
      /// The data object that is attached to the marker if available.
      /// </summary>
      /// <value>
      /// The data object from the found trackable target, <code>null</code> if there is no.
      /// </value>
       public TargetData Data { get; internal set; }
   }
}
