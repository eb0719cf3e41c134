using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Common.Resources;
using Xunit;

namespace Security.Tests.Resources
{
    public class ResourceServiceTests
    {
        [Fact]
        public void KeyInResxGivesItsTextAndMissingKeyGivesItselfUnformatted()
        {
            Assert.Equal("Cancel", ResourceService.GetString("Cancel"));
            // The argument is formatted into the text.
            Assert.Equal("3 selected items", ResourceService.GetString("XSelectedItems_F0", 3));
            // A missing key comes back exactly as given, with the placeholder left unfilled.
            Assert.Equal("Missing_{0}", ResourceService.GetString("Missing_{0}", 3));
            Assert.Equal("\u2022", ResourceService.GetSymbol("Bullet"));
            Assert.Equal("NoSuchSymbol", ResourceService.GetSymbol("NoSuchSymbol"));
        }

        [Fact]
        public void AnExecutableNamingItsResourceByAttributeGivesItsStrings()
        {
            // A fresh folder for each run, so an earlier saved probe is never the one loaded.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ResourceProbe"), AssemblyBuilderAccess.Save, folder);
            builder.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyResourceAttribute).GetConstructor(new[] { typeof(string) }), new object[] { "Strings" }));
            // The resource name is the assembly name and the attribute value, followed by
            // ".resources".
            builder.DefineDynamicModule("ResourceProbe.exe", "ResourceProbe.exe").DefineResource("ResourceProbe.Strings.resources", "").AddResource("ProbeText", "Probe text");
            // Saved to disk so that LoadFrom loads it as an ordinary file.
            builder.Save("ResourceProbe.exe");

            ResourceService.AppendResources(Assembly.LoadFrom(Path.Combine(folder, "ResourceProbe.exe")));
            Assert.Equal("Probe text", ResourceService.GetString("ProbeText"));
        }
    }
}
