/*
 * Wraps the snapshot list as the XML root. Its XmlElement attribute writes each Snapshot directly
 * under the root, without a wrapping list element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lorsavo.LorveVio.Core.Tracker
{
  /// <Summary>
  /// Stores several <see cref="Snapshot"/>(s).
  /// </Summary>
  [XmlRoot("Snapshots")]
  public class Snapshots
  {
    [XmlElement]
    public List<Snapshot> snapshots = new List<Snapshot>();

    public void Add(Snapshot s)
    {
      snapshots.Add(s);
    }
  }
}
