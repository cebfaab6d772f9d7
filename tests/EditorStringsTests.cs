/*
 * Uses reflection to check that the resource class exposes exactly 65 string properties and that
 * none of them reads as null or empty.
 */
using System.Reflection;
using ESRI.ArcGIS.SOLTAZO.Editor;
using Xunit;

namespace SOLTAZO.Tests
{
    public class EditorStringsTests
    {
        [Fact]
        public void EveryStringHasText()
        {
            PropertyInfo[] properties = typeof(SOLTAZOFeatureInspectorStrings).GetProperties(
                BindingFlags.Static | BindingFlags.NonPublic);
            int strings = 0;
            foreach (PropertyInfo property in properties)
            {
                // Non-string properties are skipped, so they neither fail the emptiness check nor
                // count toward the 65.
                if (property.PropertyType != typeof(string))
                    continue;
                strings++;
                Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name);
            }
            Assert.Equal(65, strings);
        }
    }
}
