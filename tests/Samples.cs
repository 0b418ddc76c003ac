/*
 * Sample types that CDGeneratorTests analyse, one per kind. Hidden is internal, Backend is in the
 * Service namespace and Outsider is in a foreign namespace, so each tests a filter. Parallel test
 * runs are disabled because CDGenerator keeps its list and events in static state.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClassDiagramGen.Tests
{
	public class Animal
	{
		public string Name { get; set; }
		public int Legs;
		public event EventHandler Fed;
		public void Feed() { Fed?.Invoke(this, EventArgs.Empty); }
	}

	public abstract class Shape
	{
		public abstract double Area();
	}

	public static class Helpers
	{
		public static int Twice(int x) { return 2 * x; }

		/// <summary>
		/// Creates an empty folder of its own under the temporary folder.
		/// </summary>
		public static string NewFolder()
		{
			// A new GUID name gives each call a folder no other test uses.
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
		}
	}

	public interface IWalker
	{
		void Walk();
	}

	public interface IEmpty { }

	public struct Point
	{
		public int X;
	}

	public enum Colour
	{
		Red,
	}

	internal class Hidden { }
}

namespace ClassDiagramGen.Tests.Service
{
	public class Backend { }
}

namespace Other
{
	public class Outsider { }
}
