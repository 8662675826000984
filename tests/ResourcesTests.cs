/*
 * Checks that Resources has exactly 22 static non-public Icon or string properties and that each
 * returns a non-null value, so every icon and text it holds can be loaded.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using FabricationResources.Properties;
using Xunit;

namespace Fabrication.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void EveryIconAndTextOfTheRibbonIsThere()
        {
            PropertyInfo[] properties = typeof(Resources).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(property => property.PropertyType == typeof(Icon) || property.PropertyType == typeof(string)).ToArray();
            Assert.Equal(22, properties.Length);
            Assert.All(properties, property => Assert.NotNull(property.GetValue(null)));
        }
    }
}
