/*
 * Checks the serializable pose and vector wrapper types in three ways. An XmlSerializer round trip
 * must keep lists of poses and vector-valued fields whole. Parsing and writing must use a point as
 * the decimal separator even under a German current culture. Poses must read from and write into
 * transforms in local or world space. Poses gathers every wrapper as a public field so one
 * serializer pass covers them all, and the culture test puts the previous culture back in a
 * finally block so later tests see the original one.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Lorsavo.LorveVio.Core.BasicTypes;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Core
{
    public class BasicTypesTests : EngineTest
    {
        /// <summary>
        /// XmlSerializer writes these public fields as elements named after them, and the culture
        /// test's hand-written XML uses those names, so renaming a field breaks that test.
        /// </summary>
        public class Poses
        {
            public List<PosRot> Items = new List<PosRot>();
            public List<PosRotScale> Scaled = new List<PosRotScale>();
            /// <summary>
            /// The tests assign Vector2 and Vector4 values to these fields and cast them back,
            /// which relies on conversions between the engine vectors and the wrapper types.
            /// </summary>
            public Vector2Xml Size = new Vector2Xml();
            public Vector4Xml Area = new Vector4Xml();
            public PaddingXml Padding = new PaddingXml();
        }

        /// <summary>
        /// Writes to an in-memory string and reads it back with the same serializer, so any member
        /// lost or misnamed between write and read shows up as a changed value.
        /// </summary>
        static T RoundTrip<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            var writer = new StringWriter();
            serializer.Serialize(writer, value);
            return (T)serializer.Deserialize(new StringReader(writer.ToString()));
        }

        [Fact]
        public void ListsOfPosesAndVectorAttributesReadBackWhole()
        {
            // The second entry of each list sets only one member, so partly filled poses are also
            // written and read back.
            var poses = new Poses
            {
                Items = { new PosRot { Pos = new Vector3(1, 2, 3), Rot = Quaternion.Euler(0, 90, 0) }, new PosRot { Pos = new Vector3(4, 5, 6) } },
                Scaled = { new PosRotScale { Pos = Vector3.one, Scale = new Vector3(2, 2, 2) }, new PosRotScale { Scale = new Vector3(1, 2, 3) } },
                Size = new Vector2(7, 8),
                Area = new Vector4(1, 2, 3, 4),
                Padding = new Vector4(5, 6, 7, 8)
            };

            var read = RoundTrip(poses);

            Assert.Equal(2, read.Items.Count);
            Assert.Equal(new Vector3(4, 5, 6), read.Items[1].Pos);
            // The rotation is compared by angle, under a hundredth of a degree, rather than by
            // equality, since a quaternion rebuilt from text need not match bit for bit.
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), read.Items[0].Rot) < 0.01f);
            Assert.Equal(2, read.Scaled.Count);
            Assert.Equal(new Vector3(2, 2, 2), read.Scaled[0].Scale);
            Assert.Equal(new Vector3(1, 2, 3), read.Scaled[1].Scale);
            Assert.Equal(new Vector2(7, 8), (Vector2)read.Size);
            Assert.Equal(new Vector4(1, 2, 3, 4), (Vector4)read.Area);
            Assert.Equal(new Vector4(5, 6, 7, 8), (Vector4)read.Padding);
        }

        [Fact]
        public void PosesAndVectorsUseThePointWhateverTheCulture()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE writes 1.5 as "1,5", so any culture-sensitive parse of "1.5" or format of 1.5
            // would show up here.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // pos and rot take x, y and z attributes, scale takes a single xyz applied to all
                // three axes (2.5 gives (2.5, 2.5, 2.5)), Size takes x and y, Area takes x to w,
                // and Padding takes left, top, right and bottom.
                var xml = "<Poses><Items><PosRot><pos x=\"1.5\" y=\"0\" z=\"0\" /><rot x=\"0\" y=\"0\" z=\"0\" /></PosRot></Items>"
                    + "<Scaled><PosRotScale><pos x=\"0\" y=\"0\" z=\"0\" /><rot x=\"0\" y=\"0\" z=\"0\" /><scale xyz=\"2.5\" /></PosRotScale></Scaled>"
                    + "<Size x=\"0.5\" y=\"1\" /><Area x=\"0.25\" y=\"0\" z=\"0\" w=\"0\" /><Padding left=\"0\" top=\"0\" right=\"0\" bottom=\"0\" /></Poses>";
                var read = (Poses)new XmlSerializer(typeof(Poses)).Deserialize(new StringReader(xml));
                var written = new StringWriter();
                new XmlSerializer(typeof(Poses)).Serialize(written, read);

                Assert.Equal(1.5f, read.Items[0].Pos.x);
                Assert.Equal(new Vector3(2.5f, 2.5f, 2.5f), read.Scaled[0].Scale);
                Assert.Equal(0.5f, ((Vector2)read.Size).x);
                Assert.Equal(0.25f, ((Vector4)read.Area).x);
                // The input XML contains no commas, so any comma in the output could only come
                // from a float formatted with the German separator.
                Assert.DoesNotContain(",", written.ToString());
                // The snapshot keeps its projection matrix as sixteen space-separated numbers:
                // reading ProjMat parses the string, with the first number landing at [0, 0], and
                // assigning ProjMat back rewrites the string, which must also avoid the comma.
                var snapshot = new Lorsavo.LorveVio.Core.Tracker.Snapshot { __ProjMatStr = "1.5 0 0 0 0 1 0 0 0 0 1 0 0 0 0 1" };
                Assert.Equal(1.5f, snapshot.ProjMat[0, 0]);
                snapshot.ProjMat = snapshot.ProjMat;
                Assert.DoesNotContain(",", snapshot.__ProjMatStr);
            }
            finally
            {
                // Restored even when an assert fails, since CurrentCulture would otherwise stay
                // German for whatever runs next on this thread.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PosesMoveBetweenTransformsInLocalOrWorldSpace()
        {
            // Parent at x = 10 and child at local x = 1 put the child at world x = 11.
            var parent = new GameObject("parent").transform;
            parent.position = new Vector3(10, 0, 0);
            var child = new GameObject("child").transform;
            child.SetParent(parent, false);
            child.localPosition = new Vector3(1, 0, 0);

            // world takes the child's world pose (11, 0, 0) and local its local pose (1, 0, 0);
            // SetInTransform then writes world into the parent's world position, which moves the
            // parent to x = 11.
            var world = new PosRot(child, CoordRef.World);
            var local = new PosRotScale(child, CoordRef.Local);
            world.SetInTransform(parent, CoordRef.World);

            Assert.Equal(new Vector3(11, 0, 0), world.Pos);
            Assert.Equal(new Vector3(1, 0, 0), local.Pos);
            Assert.Equal(new Vector3(11, 0, 0), parent.position);
            // Halfway from Default to x = 11 gives 5.5, which holds only if Default's position is
            // the origin.
            Assert.Equal(new Vector3(5.5f, 0, 0), PosRot.Lerp(PosRot.Default, world, 0.5f).Pos);
            // Writing a pose taken in local space back with CoordRef.World must throw; any
            // exception type passes.
            Assert.ThrowsAny<System.Exception>(() => local.SetInTransform(child, CoordRef.World));
        }
    }
}
