/*
 * Checks the resource files against the generated Properties.Resources class. Every string or
 * stream property must appear in the neutral resx, and the same names except fever in the ja-JP
 * resx. The embedded fever sound must be as long as its source file. Switching Culture must change
 * the text that is returned.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace PDCViewer.Tests
{
    public class ResourcesTests
    {
        /// <summary>
        /// Climbs from the test output folder until a folder holds PDCViewer.sln, then resolves the
        /// path from there. If no ancestor holds it, Parent becomes null at the root and the loop
        /// throws.
        /// </summary>
        private static string SourceFile(string relative)
        {
            var dir = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "PDCViewer.sln")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, relative);
        }

        private static string[] ResxNames(string file)
        {
            // Names are sorted so they can be compared in order with the property names.
            return XDocument.Load(SourceFile(file)).Root.Elements("data").Select(d => (string)d.Attribute("name")).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void BothResourceFilesHoldEveryNameTheDesignerReads()
        {
            string[] designer = typeof(Properties.Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) || p.PropertyType == typeof(UnmanagedMemoryStream))
                .Select(p => p.Name).OrderBy(n => n).ToArray();

            Assert.Equal(designer, ResxNames("src/Properties/Resources.resx"));
            // The Japanese file leaves out the sound, which is then read from the neutral
            // resources.
            Assert.Equal(designer.Where(n => n != "fever"), ResxNames("src/Properties/Resources.ja-JP.resx"));
            // Only the byte count is compared, not the content.
            Assert.Equal(new FileInfo(SourceFile("src/sound/fever.wav")).Length, Properties.Resources.fever.Length);
        }

        [Fact]
        public void JapaneseCultureSwitchesTheStrings()
        {
            try
            {
                // Culture is static, so the test sets it itself and the finally block resets it
                // for the tests that follow.
                Properties.Resources.Culture = CultureInfo.InvariantCulture;
                Assert.Equal("Cancel", Properties.Resources.Cancel);
                Assert.NotEqual(Properties.Resources.MenuLang_English, Properties.Resources.MenuLang_Japanese);

                Properties.Resources.Culture = new CultureInfo("ja-JP");
                Assert.Equal("キャンセル", Properties.Resources.Cancel);
                Assert.NotEqual(Properties.Resources.MenuLang_English, Properties.Resources.MenuLang_Japanese);
            }
            finally
            {
                // Null lets lookups go back to the thread's UI culture.
                Properties.Resources.Culture = null;
            }
        }
    }
}
