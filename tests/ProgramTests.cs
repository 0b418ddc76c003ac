/*
 * Runs Program.Main with real arguments against this test assembly and checks both outputs.
 */
using System.IO;
using Xunit;

namespace ClassDiagramGen.Tests
{
	public class ProgramTests
	{
		[Fact]
		public void Main_DrawsDiagramsAndRemarksSource()
		{
			string codePath = Helpers.NewFolder();
			string imagePath = Helpers.NewFolder();
			string codeFile = Path.Combine(codePath, "Animal.cs");
			// The namespace matches the sample Animal so the remark is placed in this file.
			File.WriteAllText(codeFile, "namespace ClassDiagramGen.Tests\n{\n\tpublic class Animal\n\t{\n\t}\n}\n");

			// GenerateMethods is a bool property name, so Main sets it true.
			int result = Program.Main(new[] { typeof(Animal).Assembly.Location, codePath, imagePath, "GenerateMethods" });

			Assert.Equal(0, result);
			Assert.True(File.Exists(Path.Combine(imagePath, "Animal.png")));
			Assert.Contains("\t/// <remarks><img src=\"Animal.png\" /></remarks>\n\tpublic class Animal", File.ReadAllText(codeFile));
		}

		[Fact]
		public void Main_WithoutThreePaths_ReturnsNonZero()
		{
			// Two arguments fall below the three required paths, so Main prints usage and returns
			// 1.
			Assert.NotEqual(0, Program.Main(new[] { "a.dll", "code" }));
		}
	}
}
