using ClassDiagramGen.Classes;
using System;
using System.Reflection;

namespace ClassDiagramGen
{
	/// <summary>
	/// Command-line start: reads an assembly, draws its diagrams and remarks the matching source
	/// files.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// ClassDiagramGen.exe &lt;assembly&gt; &lt;code folder&gt; &lt;image folder&gt; [switch ...], where
		/// each switch names a bool property of ProjectEntry and sets it true.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.WriteLine("Usage: ClassDiagramGen.exe <assembly> <code folder> <image folder> [ExcludeServices] [ExcludeCLR] [GenerateFields] [GenerateConstructor] [GenerateProperties] [GenerateMethods] [GenerateEvents]");
				return 1;
			}

			ProjectEntry entry = new ProjectEntry(args[0], args[1], args[2]);
			for (int i = 3; i < args.Length; i++)
			{
				PropertyInfo property = typeof(ProjectEntry).GetProperty(args[i]);
				if (property != null && property.PropertyType == typeof(bool))
				{
					property.SetValue(entry, true, null);
				}
			}

			CDGenerator.DiagramDone += classInfo => Console.WriteLine(string.Format("Diagram: {0}", classInfo.ClassName));
			CDGenerator.RemarkDone += className => Console.WriteLine(string.Format("Remark: {0}", className));
			CDGenerator.ErrorOccurred += (ex, classInfo) => Console.WriteLine(classInfo == null ? string.Format("Error: {0}", ex.Message) : string.Format("Error in {0}: {1}", classInfo.ClassName, ex.Message));

			CDGenerator.AnalyzeDLL(entry.DllExePath, entry.ExcludeServices, entry.ExcludeCLR);
			foreach (ClassInfo classInfo in CDGenerator.ClassList)
			{
				CDGenerator.GeneratesClassDiagram(classInfo, entry.ImagePath, entry.GenerateProperties, entry.GenerateMethods, entry.GenerateEvents, entry.GenerateFields, entry.GenerateConstructor);
			}
			CDGenerator.RemarkAllImages(entry.CodePath, entry.ImagePath);

			return 0;
		}
	}
}
