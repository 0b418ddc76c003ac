using System;
using System.Collections.Generic;
using System.Reflection;

namespace ClassDiagramGen.Classes
{
	/// <summary>
	/// Describes one reflected type: its kind, its names and its member entries.
	/// </summary>
	public class ClassInfo
	{
		public enum ClassType
		{
			NotSet = 0,
			Class,
			AbstractClass,
			Interface,
			Struct,
			Enum,
		}

		public ClassType ClassDefinitionType { get; set; } = ClassType.NotSet;

		public string ReferenceFileName { get; set; }
		public string FullClassName { get; set; }
		public string ClassName { get; set; }
		public List<BasicInfo> ClassInformation { get; set; }

		#region Constructors
		/// <summary>
		/// Empty constructor
		/// </summary>
		public ClassInfo() { }

		/// <summary>
		/// Uses reflection to analyze the object itself in a dll that is passed in along with line of code
		/// </summary>
		/// <param name="assemblyName">Name of dll to load into reflection</param>
		/// <param name="reflectedType">Type of class to use</param>
		/// <param name="excludeCLR">True to exclude class fields injected by the CLR engine</param>
		public ClassInfo(string assemblyName, Type reflectedType, bool excludeCLR = true) : this() // calls default constructor above
		{
			try
			{
				ReferenceFileName = assemblyName;
				FullClassName = reflectedType.FullName;
				ClassName = reflectedType.Name;

				// The checks run in order. An abstract class that is not sealed falls through to
				// AbstractClass; a static class is abstract and sealed, so it stays Class.
				if (reflectedType.IsClass && (!reflectedType.IsAbstract || reflectedType.IsSealed)) { ClassDefinitionType = ClassType.Class; }
				else if (reflectedType.IsInterface) { ClassDefinitionType = ClassType.Interface; }
				else if (reflectedType.IsAbstract) { ClassDefinitionType = ClassType.AbstractClass; }
				else if (reflectedType.IsEnum) { ClassDefinitionType = ClassType.Enum; }
				else { ClassDefinitionType = ClassType.Struct; }
			}
			catch (Exception ex)
			{
				Console.WriteLine(string.Format("{0}: {1} ", reflectedType.Name, ex.Message));
				throw ex;
			}

			// attempt to use reflection to get more information about class
			GetMoreInfo(reflectedType, excludeCLR);
		}
		#endregion

		/// <summary>
		/// Uses reflection to get more information about class(es) provided
		/// </summary>
		/// <param name="referenceType">Class that is *being reflected*</param>
		/// <param name="excludeCLR">>True to exclude class fields injected by the CLR engine</param>
		private void GetMoreInfo(Type referenceType, bool excludeCLR = true)
		{
			// Initialize the BindingFlags
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.CreateInstance;

			// get all the properties, methods, events, and fields of the class
			PropertyInfo[] pi = referenceType.GetProperties(flags);
			MethodInfo[] mi = referenceType.GetMethods(flags);
			EventInfo[] ei = referenceType.GetEvents(flags);
			FieldInfo[] fi = referenceType.GetFields(flags);
			ConstructorInfo[] ci = referenceType.GetConstructors(flags);

			// get information
			ClassInformation = new List<BasicInfo>();

			try
			{
				if (ci != null && ci.Length > 0)
				{
					foreach (ConstructorInfo c in ci)
					{
						// Keeps only members whose module scope name equals the file name passed
						// in, so members defined in other modules are dropped.
						if (excludeCLR && c.Module.ScopeName != ReferenceFileName) { continue; } // filter out CLR injected fields
						// Constructors are named after the type itself, so every overload shows
						// the same text.
						ClassInformation.Add(new BasicInfo(infoType: BasicInfo.BasicInfoType.Constructor, basicName: referenceType.Name, basicType: c.ReflectedType));
					}
				}

				// add information about fields
				if (fi != null && fi.Length > 0)
				{
					foreach (FieldInfo f in fi)
					{
						if (excludeCLR && f.Module.ScopeName != ReferenceFileName) { continue; } // filter out CLR injected fields
						ClassInformation.Add(new BasicInfo(infoType: BasicInfo.BasicInfoType.Fields, basicName: f.Name, basicType: f.FieldType));
					}
				}

				// add information about properties
				if (pi != null && pi.Length > 0)
				{
					foreach (PropertyInfo p in pi)
					{
						if (excludeCLR && p.Module.ScopeName != ReferenceFileName) { continue; } // filter out CLR injected fields
						ClassInformation.Add(new BasicInfo(infoType: BasicInfo.BasicInfoType.Properties, basicName: p.Name, basicType: p.PropertyType));
					}
				}

				if (mi != null && mi.Length > 0)
				{
					foreach (MethodInfo m in mi)
					{
						if (excludeCLR && m.Module.ScopeName != ReferenceFileName) { continue; } // filter out CLR injected fields
						// Property accessors and event add and remove methods also appear here as
						// methods.
						ClassInformation.Add(new BasicInfo(infoType: BasicInfo.BasicInfoType.Methods, basicName: m.Name, basicType: m.ReturnType));
					}
				}

				if (ei != null && ei.Length > 0)
				{
					foreach (EventInfo e in ei)
					{
						if (excludeCLR && e.Module.ScopeName != ReferenceFileName) { continue; } // filter out CLR injected fields
						ClassInformation.Add(new BasicInfo(infoType: BasicInfo.BasicInfoType.Events, basicName: e.Name, basicType: e.EventHandlerType));
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(string.Format("{0}: {1} ", referenceType.Name, ex.Message));
				throw ex;
			}
		}

		/// <summary>
		/// Returns the number of member entries, or 0 when none have been collected.
		/// </summary>
		public int GetLimit()
		{
			int localLimit = 0;
			if (ClassInformation != null)
			{
				localLimit += ClassInformation.Count;
			}

			return localLimit;
		}
	}
}
