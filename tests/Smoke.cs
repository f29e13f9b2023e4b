using Talvovik.Common.Geometry;
using Xunit;

namespace Talvovik.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Box()
        {
            var b = new BoundingBox();
            b.AddPoint(new Point3D(1, 2, 3));
            Assert.True(b.Contains(new Point3D(1, 2, 3)));
        }
    }
}
