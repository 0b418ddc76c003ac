/*
 * Checks PropertyUtils on ProjectEntry: reading a property by name, copying between entries, and
 * filling an entry from an object of another type.
 */
using ClassDiagramGen.Classes;
using Xunit;

namespace ClassDiagramGen.Tests
{
	public class PropertyUtilsTests
	{
		[Fact]
		public void GetPropertyValue_ReturnsValueOrNullForUnknownName()
		{
			ProjectEntry entry = new ProjectEntry("a.dll", "code", "img");

			Assert.Equal("code", PropertyUtils<ProjectEntry>.GetPropertyValue(entry, "CodePath"));
			// An unknown name is expected to give null rather than throw.
			Assert.Null(PropertyUtils<ProjectEntry>.GetPropertyValue(entry, "NoSuchProperty"));
		}

		[Fact]
		public void Copy_CarriesPathsAndSwitches()
		{
			ProjectEntry source = new ProjectEntry("a.dll", "code", "img") { ExcludeCLR = true, GenerateEvents = true };
			ProjectEntry target = new ProjectEntry();

			PropertyUtils<ProjectEntry>.Copy(source, target);

			Assert.Equal("a.dll", target.DllExePath);
			Assert.Equal("img", target.ImagePath);
			Assert.True(target.ExcludeCLR);
			Assert.True(target.GenerateEvents);
			// A switch the source never set must stay false after copying.
			Assert.False(target.GenerateFields);
		}

		[Fact]
		public void CopyFrom_FillsSharedNamesAndLeavesTheRest()
		{
			// ImagePath is an int here and cannot go into the string property, and Other has no
			// partner, so both are expected to be ignored.
			ProjectEntry entry = PropertyUtils<ProjectEntry>.CopyFrom(new { CodePath = "code", GenerateMethods = true, ImagePath = 5, Other = "x" });

			Assert.Equal("code", entry.CodePath);
			Assert.True(entry.GenerateMethods);
			Assert.Null(entry.ImagePath);
			Assert.Null(entry.DllExePath);
			Assert.False(entry.ExcludeServices);
		}
	}
}
