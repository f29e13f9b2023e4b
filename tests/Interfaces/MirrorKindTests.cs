using System.Collections.Generic;
using Talvovik.Common.Interfaces;
using Xunit;

namespace Talvovik.Tests.Interfaces
{
    /// <summary>Mirror kinds and numbers, STL request kinds, identity by ID.</summary>
    public class MirrorKindTests
    {
        [Fact]
        public void MirrorKindsRoundTripThroughNamesAndNumbers()
        {
            Assert.Equal(6, MirrorKind.PXB.MirrorType);
            Assert.Same(MirrorKind.PXB, MirrorKind.MirrorTypeToMirror(6));
            Assert.Same(MirrorKind.NYA, MirrorKind.GetMirrorFromName("NYA"));
            var unknown = MirrorKind.GetMirrorFromName("QQ");
            Assert.False(unknown.TypeWasSet);
            Assert.Equal(-1, unknown.MirrorType);
            Assert.True(MirrorKind.GetMirrorFromName("T") == new MirrorKind("T"));
            Assert.True(MirrorKind.T != MirrorKind.NXA);
            MirrorKind none = null;
            Assert.True(none == null);
            Assert.False(none != null);
            Assert.Equal("PYB", MirrorKind.PYB.ToString());

            var probe = new ProbeMirrorKind("ProbeI1", 45, "lens", 0);
            Assert.Equal(0, probe.MirrorType);
            Assert.Equal(45, probe.MirrorAngle);
            Assert.Same(probe, ProbeMirrorKind.MirrorIndexToMirror(0));
            Assert.Null(ProbeMirrorKind.MirrorIndexToMirror(500));
            var eleven = new ProbeMirrorKind("ProbeEleven", 30, "lens", 11);
            Assert.Same(eleven, MirrorKind.MirrorTypeToMirror(eleven.MirrorType));

            Assert.Equal(RequestSTLDataType.FillHoles, new RequestSTLDataType("FillHoles"));
            Assert.NotEqual(RequestSTLDataType.None, RequestSTLDataType.Adaptive);

            var ids = new HashSet<HasId> { new HasId(3), new HasId(3), new HasId(4) };
            Assert.Equal(2, ids.Count);
            Assert.Contains(new HasId(4), ids);
        }
    }
}
