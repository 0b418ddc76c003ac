/*
 * Tests the static CDGenerator against this test assembly. AnalyzeDLL fills ClassList,
 * GeneratesClassDiagram writes a PNG per class, and RemarkAllImages inserts image remarks into
 * source files. ClassList and the events are static, so every test that reads the list calls
 * AnalyzeDLL first, and each handler a test attaches is removed again before its asserts. Each
 * test writes into fresh folders from Helpers.NewFolder.
 */
using ClassDiagramGen.Classes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace ClassDiagramGen.Tests
{
	public class CDGeneratorTests
	{
		/// <summary>
		/// The test assembly itself, so the analysed types are the samples declared in the
		/// ClassDiagramGen.Tests namespaces.
		/// </summary>
		private static readonly string AssemblyPath = typeof(Animal).Assembly.Location;

		/// <summary>
		/// Single throws when the name is absent or listed twice, so a lost or duplicated type
		/// fails the test here.
		/// </summary>
		private static ClassInfo Find(string className)
		{
			return CDGenerator.ClassList.Single(c => c.ClassName == className);
		}

		[Fact]
		public void AnalyzeDLL_KeepsPublicTypesOfTheAssemblyNamespace()
		{
			// With the default switches, the test expects only public types of the Tests namespace
			// and its subnamespaces, so the internal Hidden and Other.Outsider are left out.
			// Inherited members such as ToString are also left out, and each member's BasicType is
			// the short CLR name, for example Int32 for the Legs field.
			CDGenerator.AnalyzeDLL(AssemblyPath);
			List<string> names = CDGenerator.ClassList.Select(c => c.ClassName).ToList();

			Assert.Contains("Animal", names);
			Assert.Contains("Backend", names);
			Assert.DoesNotContain("Hidden", names);
			Assert.DoesNotContain("Outsider", names);
			Assert.DoesNotContain(Find("Animal").ClassInformation, i => i.BasicName == "ToString");
			Assert.Contains(Find("Animal").ClassInformation, i => i.BasicName == "Legs" && i.BasicType == "Int32");
			Assert.Contains(Find("Animal").ClassInformation, i => i.BasicName == "Name" && i.BasicType == "String");
			Assert.Contains(Find("Animal").ClassInformation, i => i.BasicName == "Fed" && i.BasicType == "EventHandler");

			// The arguments are ExcludeServices then ExcludeCLR, as Program passes them. Backend
			// sits in the Service namespace and disappears, while inherited ToString now shows up.
			CDGenerator.AnalyzeDLL(AssemblyPath, true, false);

			Assert.DoesNotContain(CDGenerator.ClassList, c => c.ClassName == "Backend");
			Assert.Contains(Find("Animal").ClassInformation, i => i.BasicName == "ToString");
		}

		[Fact]
		public void AnalyzeDLL_EmptyOrMissingPathLeavesListEmpty()
		{
			CDGenerator.AnalyzeDLL(AssemblyPath);
			// Each call must replace the earlier list, so a good analysis followed by an empty
			// path leaves nothing behind.
			CDGenerator.AnalyzeDLL("");
			Assert.Empty(CDGenerator.ClassList);

			CDGenerator.AnalyzeDLL(AssemblyPath);
			CDGenerator.AnalyzeDLL(Path.Combine(Helpers.NewFolder(), "missing.dll"));
			Assert.Empty(CDGenerator.ClassList);
		}

		[Fact]
		public void AnalyzeDLL_GivesEachTypeItsKind()
		{
			CDGenerator.AnalyzeDLL(AssemblyPath);

			Assert.Equal(ClassInfo.ClassType.Class, Find("Animal").ClassDefinitionType);
			Assert.Equal(ClassInfo.ClassType.AbstractClass, Find("Shape").ClassDefinitionType);
			// Helpers is static, which reflection reports as abstract and sealed, yet it is
			// expected as Class, not AbstractClass.
			Assert.Equal(ClassInfo.ClassType.Class, Find("Helpers").ClassDefinitionType);
			Assert.Equal(ClassInfo.ClassType.Interface, Find("IWalker").ClassDefinitionType);
			Assert.Equal(ClassInfo.ClassType.Struct, Find("Point").ClassDefinitionType);
			Assert.Equal(ClassInfo.ClassType.Enum, Find("Colour").ClassDefinitionType);
		}

		[Fact]
		public void GeneratesClassDiagram_WritesPngInsideFolder()
		{
			string fullPath = Helpers.NewFolder();
			string shortPath = Helpers.NewFolder();
			List<string> done = new List<string>();
			// Kept in a variable so the same delegate can be removed with -= afterwards.
			CDGenerator.DiagramDoneDelegate onDone = c => done.Add(c.ClassName);
			CDGenerator.AnalyzeDLL(AssemblyPath);

			CDGenerator.DiagramDone += onDone;
			CDGenerator.GeneratesClassDiagram(Find("Animal"), fullPath);
			// Animal has the method Feed, so leaving methods out should give a shorter image.
			CDGenerator.GeneratesClassDiagram(Find("Animal"), shortPath, includeMethods: false);
			// IEmpty has no members: the test expects neither a PNG nor a DiagramDone call for it,
			// hence only two names in done.
			CDGenerator.GeneratesClassDiagram(Find("IEmpty"), fullPath);
			CDGenerator.DiagramDone -= onDone;

			Assert.Equal(new[] { "Animal", "Animal" }, done);
			Assert.Equal(new[] { "Animal.png" }, Directory.GetFiles(fullPath).Select(Path.GetFileName));
			using (Image full = Image.FromFile(Path.Combine(fullPath, "Animal.png")))
			using (Image shorter = Image.FromFile(Path.Combine(shortPath, "Animal.png")))
			{
				Assert.True(shorter.Height < full.Height);
			}
		}

		[Fact]
		public void RemarkAllImages_InsertsRemarkOnce()
		{
			string codePath = Helpers.NewFolder();
			string imagePath = Helpers.NewFolder();
			// The source sits in a subfolder, so the search must descend below codePath.
			string codeFile = Path.Combine(Directory.CreateDirectory(Path.Combine(codePath, "Sub")).FullName, "Animal.cs");
			File.WriteAllText(codeFile, "namespace N\n{\n\tpublic class Animal\n\t{\n\t}\n}\n");
			// The PNG is written empty; the remark is expected to depend only on its file name.
			File.WriteAllText(Path.Combine(imagePath, "Animal.png"), "");
			List<string> done = new List<string>();
			CDGenerator.RemarkDoneDelegate onDone = done.Add;

			CDGenerator.RemarkDone += onDone;
			CDGenerator.RemarkAllImages(codePath, imagePath);
			string once = File.ReadAllText(codeFile);
			// A second run must not add a second remark, yet RemarkDone still fires, giving two
			// entries.
			CDGenerator.RemarkAllImages(codePath, imagePath);
			CDGenerator.RemarkDone -= onDone;

			// The remark goes on its own line directly above the declaration, with the
			// declaration's tab indentation.
			Assert.Contains("{\n\t/// <remarks><img src=\"Animal.png\" /></remarks>\n\tpublic class Animal", once);
			Assert.Equal(once, File.ReadAllText(codeFile));
			Assert.Equal(new[] { "Animal", "Animal" }, done);
		}

		[Fact]
		public void RemarkAllImages_FindsAbstractClassStructAndEnum()
		{
			string codePath = Helpers.NewFolder();
			string imagePath = Helpers.NewFolder();
			Dictionary<string, string> declarations = new Dictionary<string, string>
			{
				{ "Shape", "public abstract class Shape\n\t{\n\t\tpublic Shape() { }" },
				{ "Point", "public struct Point\n\t{" },
				{ "Colour", "public enum Colour\n\t{" },
			};
			foreach (KeyValuePair<string, string> declaration in declarations)
			{
				// Doubled braces are literal braces in string.Format, so the file closes each body
				// with a tab line and the namespace brace. Shape's constructor line also contains
				// Shape, and the remark must still land above the class line.
				File.WriteAllText(Path.Combine(codePath, declaration.Key + ".cs"), string.Format("namespace N\n{{\n\t{0}\n\t}}\n}}\n", declaration.Value));
				File.WriteAllText(Path.Combine(imagePath, declaration.Key + ".png"), "");
			}

			CDGenerator.RemarkAllImages(codePath, imagePath);

			foreach (KeyValuePair<string, string> declaration in declarations)
			{
				Assert.Contains(string.Format("{{\n\t/// <remarks><img src=\"{0}.png\" /></remarks>\n\t{1}", declaration.Key, declaration.Value), File.ReadAllText(Path.Combine(codePath, declaration.Key + ".cs")));
			}
		}

		[Fact]
		public void RemarkAllImages_DeclarationNotFound_ReportsErrorAndLeavesFile()
		{
			string codePath = Helpers.NewFolder();
			string imagePath = Helpers.NewFolder();
			string codeFile = Path.Combine(codePath, "Point.cs");
			// The readonly modifier between public and struct makes the declaration unmatched: one
			// error is expected and the file must stay byte for byte the same.
			string text = "namespace N\n{\n\tpublic readonly struct Point\n\t{\n\t}\n}\n";
			File.WriteAllText(codeFile, text);
			File.WriteAllText(Path.Combine(imagePath, "Point.png"), "");
			List<Exception> errors = new List<Exception>();
			CDGenerator.ErrorOccurredDelegate onError = (ex, c) => errors.Add(ex);

			CDGenerator.ErrorOccurred += onError;
			CDGenerator.RemarkAllImages(codePath, imagePath);
			CDGenerator.ErrorOccurred -= onError;

			Assert.Single(errors);
			Assert.Equal(text, File.ReadAllText(codeFile));
		}
	}
}
