/*
 * Turns a compiled assembly into one PNG class diagram per type, then inserts a remark into the
 * source file that matches each image. AnalyzeDLL loads the assembly and refills the shared static
 * ClassList with a ClassInfo for each type that passes its filters. Callers pass entries from that
 * list to GeneratesClassDiagram, which sizes the image with CalculateSize and then draws a header
 * and colored sections for fields, properties, methods and events. RemarkAllImages reads the PNG
 * files already in a folder, so it has to run after the diagrams are saved. All settings, results
 * and event handlers are static, so every caller shares one ClassList and one set of colors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using ClassDiagramGen.Properties;

namespace ClassDiagramGen
{
	public static class CDGenerator
	{
		/// <summary>
		/// Raised by GeneratesClassDiagram with the class being drawn, and by RemarkAllImages with
		/// a null ClassInfo because it works from file names only.
		/// </summary>
		public delegate void ErrorOccuredDelegate(Exception ex, ClassInfo classInfo);

		/// <summary>
		/// Raised only after a PNG has actually been saved.
		/// </summary>
		public delegate void DiagramDoneDelegate(ClassInfo classInfo);

		/// <summary>
		/// Raised for each source file RemarkAllImages reads, whether or not a remark was inserted.
		/// </summary>
		public delegate void RemarkDoneDelegate(string className);

		/// <summary>
		/// Replaced with a new list at the start of each AnalyzeDLL call, so references taken
		/// earlier keep the old results.
		/// </summary>
		public static List<ClassInfo> ClassList = new List<ClassInfo>();

		private static Assembly cdAssembly;

		/// <summary>
		/// Section and type colors used by GeneratesClassDiagram; it reads these fields directly,
		/// and the public properties below only get and set them.
		/// </summary>
		private static Color fieldsColor = Color.Orange;

		private static Color propertiesColor = Color.CornflowerBlue;

		private static Color methodsColor = Color.Plum;

		private static Color eventsColor = Color.YellowGreen;

		private static Color classColor = Color.Silver;

		private static Color enumColor = Color.MediumOrchid;

		private static Color abstractClassColor = Color.LightSalmon;

		private static Color interfaceColor = Color.MediumSeaGreen;

		private static Color structColor = Color.MediumTurquoise;

		private static Color gradientEndColor = Color.Gainsboro;

		/// <summary>
		/// Interpreted in pixels, because both fonts are created with GraphicsUnit.Pixel.
		/// </summary>
		private static float fontSize = 26f;

		private static Assembly CDAssembly
		{
			get
			{
				return cdAssembly;
			}
			set
			{
				cdAssembly = value;
			}
		}

		public static Color FieldsColor
		{
			get
			{
				return fieldsColor;
			}
			set
			{
				fieldsColor = value;
			}
		}

		public static Color PropertiesColor
		{
			get
			{
				return propertiesColor;
			}
			set
			{
				propertiesColor = value;
			}
		}

		public static Color MethodsColor
		{
			get
			{
				return methodsColor;
			}
			set
			{
				methodsColor = value;
			}
		}

		public static Color EventsColor
		{
			get
			{
				return eventsColor;
			}
			set
			{
				eventsColor = value;
			}
		}

		public static Color ClassColor
		{
			get
			{
				return classColor;
			}
			set
			{
				classColor = value;
			}
		}

		public static Color EnumColor
		{
			get
			{
				return enumColor;
			}
			set
			{
				enumColor = value;
			}
		}

		public static Color AbstractClassColor
		{
			get
			{
				return abstractClassColor;
			}
			set
			{
				abstractClassColor = value;
			}
		}

		public static Color InterfaceColor
		{
			get
			{
				return interfaceColor;
			}
			set
			{
				interfaceColor = value;
			}
		}

		public static Color StructColor
		{
			get
			{
				return structColor;
			}
			set
			{
				structColor = value;
			}
		}

		public static Color GradientEndColor
		{
			get
			{
				return gradientEndColor;
			}
			set
			{
				gradientEndColor = value;
			}
		}

		public static float FontSize
		{
			get
			{
				return fontSize;
			}
			set
			{
				fontSize = value;
			}
		}

		public static event ErrorOccuredDelegate ErrorOccured;

		public static event DiagramDoneDelegate DiagramDone;

		public static event RemarkDoneDelegate RemarkDone;

		public static void AnalyzeDLL(string dllLocation, bool excludeServices = false, bool excludeCLR = true)
		{
			string assemblyName = string.Empty;
			Type currentType = null;
			Type[] types = null;
			ClassList = new List<ClassInfo>();
			CDAssembly = null;
			try
			{
				if (dllLocation != string.Empty)
				{
					CDAssembly = Assembly.LoadFrom(dllLocation);
					if (CDAssembly.FullName != "")
					{
						assemblyName = CDAssembly.FullName.Substring(0, CDAssembly.FullName.IndexOf(","));
						types = CDAssembly.GetTypes();
						if (types != null)
						{
							foreach (Type type in types)
							{
								if (type.Namespace != null && type.IsVisible && !type.FullName.Contains("Metadata") && type.Namespace.Contains(assemblyName) && (!excludeServices || !type.FullName.Contains("Service.")) && !type.FullName.Contains("<") && !type.FullName.Contains(">"))
								{
									currentType = type;
									// The ClassInfo receives the bare file name of the DLL and the
									// excludeCLR flag unchanged.
									ClassList.Add(new ClassInfo(Path.GetFileName(dllLocation), type, excludeCLR));
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// currentType holds the last type accepted, so it is null when loading or GetTypes
				// fails before any type is added. Types added before the failure stay in
				// ClassList.
				Console.WriteLine(string.Format("{0}: {1}", currentType?.Name, ex.Message));
				throw ex;
			}
		}

		/// <summary>
		/// Sizes and draws one diagram and saves it as outputPath\ClassName.png. A class whose four
		/// member lists are all null or empty keeps the 10x10 placeholder and produces no file and
		/// no DiagramDone. The include flags only control which sections are drawn, so a class
		/// whose only members are excluded still gets a header-only image.
		/// </summary>
		public static void GeneratesClassDiagram(ClassInfo classInfo, string outputPath, bool includeProperties = true, bool includeMethods = true, bool includeEvents = true, bool includeFields = true)
		{
			int sizeFromTop = 0;
			int sizeFromSection = 0;
			int rectSize = 0;
			Color color = Color.Silver;
			// Placeholder bitmap that exists only to supply a Graphics for measuring, and that
			// marks "nothing drawn" at save time.
			Bitmap bitmap = new Bitmap(10, 10);
			SizeF sizeF = new SizeF(0f, 0f);
			FontFamily fontFamily = new FontFamily("Arial");
			Font font = new Font(fontFamily, FontSize, FontStyle.Regular, GraphicsUnit.Pixel);
			Font boldFont = new Font(fontFamily, FontSize, FontStyle.Bold, GraphicsUnit.Pixel);
			SolidBrush textBrush = new SolidBrush(Color.Black);
			SolidBrush infoBrush = new SolidBrush(Color.White);
			SolidBrush rectBrush = new SolidBrush(Color.FromArgb(150, Color.LightGray));
			Size size = new Size(10, 10);
			try
			{
				if (classInfo.Fields != null && classInfo.Fields.Count > 0 || classInfo.Properties != null && classInfo.Properties.Count > 0 || classInfo.Methods != null && classInfo.Methods.Count > 0 || (classInfo.Events != null && classInfo.Events.Count > 0))
				{
					// CalculateSize disposes the Graphics it is given, so the placeholder's
					// Graphics must not be used after this call.
					size = CalculateSize(classInfo, Graphics.FromImage(bitmap), font, includeProperties, includeMethods, includeEvents, includeFields);
					Bitmap placeholder = bitmap;
					bitmap = new Bitmap(size.Width, size.Height);
					placeholder.Dispose();
					string typeName = classInfo.TypeName;
					// Type names that match no case fall back to Silver, the same as the default
					// ClassColor.
					switch (typeName)
					{
					case "Class":
						color = classColor;
						break;
					case "Enum":
						color = enumColor;
						break;
					case "Interface":
						color = interfaceColor;
						break;
					case "Struct":
						color = structColor;
						break;
					case "Abstract Class":
						color = abstractClassColor;
						break;
					default:
						color = Color.Silver;
						break;
					}
					// Horizontal gradient (angle 0) from the type color to gradientEndColor, both
					// at alpha 100.
					LinearGradientBrush fillBrush = new LinearGradientBrush(new Rectangle(0, 0, size.Width, size.Height), Color.FromArgb(100, color), Color.FromArgb(100, gradientEndColor), 0f);
					using (Graphics graphics = Graphics.FromImage(bitmap))
					{
						sizeF = graphics.MeasureString(classInfo.ClassName, font);
						// rectSize, the height of one line of text, is the unit for every vertical
						// step. sizeFromTop skips three lines so the white body starts below the
						// name and type lines.
						rectSize = Convert.ToInt16(sizeF.Height);
						sizeFromTop = 3 * rectSize;
						GraphicsPath path = RoundedRectangle.Create(0, 0, size.Width - 7, size.Height - 7, 5);
						// The second path is offset by 2 pixels and filled first with translucent
						// gray, so it shows as a drop shadow behind the main shape.
						GraphicsPath path2 = RoundedRectangle.Create(2, 2, size.Width - 5, size.Height - 5, 5);
						graphics.FillPath(rectBrush, path2);
						graphics.FillPath(fillBrush, path);
						// The white body stops 24 pixels short of the total height and 6 short of
						// the width, which leaves the rounded frame and shadow visible.
						graphics.FillRectangle(infoBrush, new Rectangle(0, sizeFromTop, size.Width - 6, size.Height - (sizeFromTop + 24)));
						graphics.DrawPath(new Pen(textBrush, 1f), path);
						graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
						sizeFromSection = 6;
						graphics.DrawString(classInfo.ClassName, boldFont, textBrush, 10f, sizeFromSection);
						sizeFromSection += rectSize;
						graphics.DrawString(classInfo.TypeName, font, textBrush, 10f, sizeFromSection);
						if (includeFields && classInfo.Fields != null && classInfo.Fields.Count() > 0)
						{
							// Each section begins two line heights below the previous content,
							// matching the 2 * rectSize added per section in CalculateSize.
							sizeFromSection += 2 * rectSize;
							graphics.DrawString("Fields", boldFont, textBrush, 10f, sizeFromSection);
							graphics.FillRectangle(new SolidBrush(Color.FromArgb(100, fieldsColor)), new Rectangle(0, sizeFromSection, size.Width - 6, rectSize));
							// Members are drawn sorted by name; CalculateSize measures them
							// unsorted, which gives the same total because only the sum of heights
							// and the widest line count.
							foreach (BasicFieldInfo field in classInfo.Fields.OrderBy((BasicFieldInfo m) => m.FieldName))
							{
								sizeFromSection += rectSize;
								// Each member line starts with a square marker rectSize - 4 wide
								// at x = 12, and the text starts at rectSize + 8. This left margin
								// is covered by the 3 * rectSize that CalculateSize adds to the
								// width.
								graphics.FillRectangle(new SolidBrush(fieldsColor), new Rectangle(12, sizeFromSection + 2, rectSize - 4, rectSize - 4));
								graphics.DrawRectangle(new Pen(textBrush, 1f), new Rectangle(12, sizeFromSection + 2, rectSize - 4, rectSize - 4));
								graphics.DrawString(field.FieldName, font, textBrush, rectSize + 8, sizeFromSection);
							}
						}
						if (includeProperties && classInfo.Properties != null && classInfo.Properties.Count() > 0)
						{
							sizeFromSection += 2 * rectSize;
							graphics.DrawString("Properties", boldFont, textBrush, 10f, sizeFromSection);
							graphics.FillRectangle(new SolidBrush(Color.FromArgb(100, propertiesColor)), new Rectangle(0, sizeFromSection, size.Width - 6, rectSize));
							foreach (BasicPropertyInfo property in classInfo.Properties.OrderBy((BasicPropertyInfo m) => m.PropertyName))
							{
								sizeFromSection += rectSize;
								graphics.FillRectangle(new SolidBrush(propertiesColor), new Rectangle(12, sizeFromSection + 2, rectSize - 4, rectSize - 4));
								graphics.DrawRectangle(new Pen(textBrush, 1f), new Rectangle(12, sizeFromSection + 2, rectSize - 4, rectSize - 4));
								graphics.DrawString(property.PropertyName, font, textBrush, rectSize + 8, sizeFromSection);
							}
						}
						if (includeMethods && classInfo.Methods != null && classInfo.Methods.Count() > 0)
						{
							sizeFromSection += 2 * rectSize;
							graphics.DrawString("Methods", boldFont, textBrush, 10f, sizeFromSection);
							graphics.FillRectangle(new SolidBrush(Color.FromArgb(100, methodsColor)), new Rectangle(0, sizeFromSection, size.Width - 6, rectSize));
							foreach (BasicMethodInfo method in classInfo.Methods.OrderBy((BasicMethodInfo m) => m.MethodName))
							{
								sizeFromSection += rectSize;
								graphics.FillRectangle(new SolidBrush(methodsColor), new Rectangle(12, sizeFromSection + 2, rectSize - 4, rectSize - 4));
								graphics.DrawRectangle(new Pen(textBrush, 1f), new Rectangle(12, sizeFromSection + 2, rectSize - 4, rectSize - 4));
								// Drawn as "Name(): Type", while CalculateSize measures "Name() :
								// Type", which is slightly wider, so the line fits in the measured
								// width.
								graphics.DrawString($"{method.MethodName}(): {method.MethodType}", font, textBrush, rectSize + 8, sizeFromSection);
							}
						}
						if (includeEvents && classInfo.Events != null && classInfo.Events.Count() > 0)
						{
							sizeFromSection += 2 * rectSize;
							graphics.DrawString("Events", boldFont, textBrush, 10f, sizeFromSection);
							graphics.FillRectangle(new SolidBrush(Color.FromArgb(100, eventsColor)), new Rectangle(0, sizeFromSection, size.Width - 6, rectSize));
							foreach (BasicEventInfo @event in classInfo.Events.OrderBy((BasicEventInfo e) => e.EventName))
							{
								sizeFromSection += rectSize;
								graphics.FillRectangle(new SolidBrush(eventsColor), new Rectangle(12, sizeFromSection + 2, rectSize - 4, rectSize - 4));
								graphics.DrawRectangle(new Pen(textBrush, 1f), new Rectangle(12, sizeFromSection + 2, rectSize - 4, rectSize - 4));
								// Drawn without the "()" that CalculateSize includes when it
								// measures events, so the measured width covers this text.
								graphics.DrawString($"{@event.EventName}: {@event.EventType}", font, textBrush, rectSize + 8, sizeFromSection);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (ErrorOccured != null)
				{
					ErrorOccured(ex, classInfo);
				}
				Console.WriteLine(ex.Message);
			}
			// Only the 10x10 placeholder fails this test, so any enlarged bitmap is saved.
			if ((bitmap != null && bitmap.Width > 10) || bitmap.Height > 10)
			{
				bitmap.Save($"{outputPath}\\{classInfo.ClassName}.png", ImageFormat.Png);
				if (DiagramDone != null)
				{
					DiagramDone(classInfo);
				}
			}
			bitmap.Dispose();
		}

		/// <summary>
		/// For each PNG in imagesPath, finds the .cs file with the same base name under codePath
		/// and inserts the formatted RemarkTemplate just before the type declaration. Per-file
		/// errors are logged, reported through ErrorOccured, and the loop moves on to the next
		/// image.
		/// </summary>
		public static void RemarkAllImages(string codePath, string imagesPath)
		{
			string currentClassName = "";
			string template = Settings.Default.RemarkTemplate;
			string insertParse = string.Empty;
			string remarkText = string.Empty;
			int currentLocation = 0;
			StreamReader streamReader = null;
			string input = string.Empty;
			string str = string.Empty;
			string[] files = null;
			StreamWriter streamWriter = null;
			if (Directory.Exists(imagesPath))
			{
				DirectoryInfo codeDirInfo = new DirectoryInfo(codePath);
				// The returned value is ignored; the matching below reads Utils.files, which this
				// call populates.
				Utils.GetAllFilesInDir(codeDirInfo, "*.cs");
				files = Directory.GetFiles(imagesPath, "*.png");
				foreach (string imageFile in files)
				{
					currentLocation = 0;
					try
					{
						currentClassName = Path.GetFileName(imageFile).Replace(".png", "");
						// Only the first file with that exact name is used, so with duplicate file
						// names in different folders one of them is chosen and the others are left
						// unchanged.
						FileInfo fileInfo = Utils.files.Where((FileInfo f) => f.Name == $"{currentClassName}.cs").FirstOrDefault();
						if (fileInfo == null)
						{
							continue;
						}
						using (streamReader = new StreamReader(fileInfo.FullName))
						{
							input = streamReader.ReadToEnd();
							streamReader.Close();
							// Checks run in this order and the first declaration form found wins;
							// forms not listed fall through to "public Name".
							if (input.Contains($"public class {currentClassName}"))
							{
								insertParse = $"public class {currentClassName}";
							}
							else if (input.Contains($"public partial class {currentClassName}"))
							{
								insertParse = $"public partial class {currentClassName}";
							}
							else if (input.Contains($"public static class {currentClassName}"))
							{
								insertParse = $"public static class {currentClassName}";
							}
							else if (input.Contains($"public sealed class {currentClassName}"))
							{
								insertParse = $"public sealed class {currentClassName}";
							}
							else if (input.Contains($"public interface {currentClassName}"))
							{
								insertParse = $"public interface {currentClassName}";
							}
							else if (input.Contains($"public abstract class {currentClassName}"))
							{
								insertParse = $"public abstract class {currentClassName}";
							}
							else if (input.Contains($"public struct {currentClassName}"))
							{
								insertParse = $"public struct {currentClassName}";
							}
							else if (input.Contains($"public enum {currentClassName}"))
							{
								insertParse = $"public enum {currentClassName}";
							}
							else
							{
								insertParse = $"public {currentClassName}";
							}
							// If the fallback text is not found, IndexOf returns -1, Insert throws
							// ArgumentOutOfRangeException, and the catch below reports it.
							currentLocation = input.IndexOf(insertParse);
							// Format argument 0 is the class name. The trailing newline and tab
							// put the declaration back on its own indented line, while the
							// original indentation now sits before the remark.
							remarkText = $"{string.Format(template, currentClassName)}{Environment.NewLine}\t";
							// Skips the write when the exact remark text is already present, so
							// running again does not insert a second copy.
							if (!input.Contains(remarkText))
							{
								str = input.Insert(currentLocation, remarkText);
								using (streamWriter = new StreamWriter(fileInfo.FullName, append: false))
								{
									// WriteLine appends a line break, so each rewrite adds one
									// newline at the end of the file.
									streamWriter.WriteLine(str);
									streamWriter.Close();
								}
							}
							if (RemarkDone != null)
							{
								RemarkDone(currentClassName);
							}
						}
					}
					catch (Exception ex)
					{
						Console.WriteLine(ex.Message);
						if (ErrorOccured != null)
						{
							ErrorOccured(ex, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Height starts at 45. Each included, non-empty section adds 2 * rectSize for its header
		/// and gap, plus the measured height of each member. Width is the widest measured line; the
		/// class name is measured in the regular font. For example, with rectSize 30 and two fields
		/// each 30 high: 45 + 60 + 30 + 30, then + 60 at the end, gives 225.
		/// </summary>
		private static Size CalculateSize(ClassInfo classInfo, Graphics graphics, Font font, bool includeProperties = true, bool includeMethods = true, bool includeEvents = true, bool includeFields = true)
		{
			Size result = new Size(0, 0);
			SizeF sizeF = new SizeF(0f, 0f);
			int rectSize = 0;
			// Disposes the Graphics passed in, so callers must give it one they no longer need.
			using (graphics)
			{
				result.Height += 45;
				sizeF = graphics.MeasureString(classInfo.ClassName, font);
				rectSize = Convert.ToInt16(sizeF.Height);
				result.Width = Convert.ToInt32(sizeF.Width);
				if (includeFields && classInfo.Fields != null && classInfo.Fields.Count > 0)
				{
					result.Height += 2 * rectSize;
					foreach (BasicFieldInfo field in classInfo.Fields)
					{
						sizeF = graphics.MeasureString(field.FieldName, font);
						result.Height += Convert.ToInt32(sizeF.Height);
						if (result.Width < sizeF.Width)
						{
							result.Width = Convert.ToInt32(sizeF.Width);
						}
					}
				}
				if (includeProperties && classInfo.Properties != null && classInfo.Properties.Count > 0)
				{
					result.Height += 2 * rectSize;
					foreach (BasicPropertyInfo property in classInfo.Properties)
					{
						sizeF = graphics.MeasureString(property.PropertyName, font);
						result.Height += Convert.ToInt32(sizeF.Height);
						if (result.Width < sizeF.Width)
						{
							result.Width = Convert.ToInt32(sizeF.Width);
						}
					}
				}
				if (includeMethods && classInfo.Methods != null && classInfo.Methods.Count > 0)
				{
					result.Height += 2 * rectSize;
					foreach (BasicMethodInfo method in classInfo.Methods)
					{
						sizeF = graphics.MeasureString($"{method.MethodName}() : {method.MethodType}", font);
						result.Height += Convert.ToInt32(sizeF.Height);
						if (result.Width < sizeF.Width)
						{
							result.Width = Convert.ToInt32(sizeF.Width);
						}
					}
				}
				if (includeEvents && classInfo.Events != null && classInfo.Events.Count > 0)
				{
					result.Height += 2 * rectSize;
					foreach (BasicEventInfo @event in classInfo.Events)
					{
						sizeF = graphics.MeasureString($"{@event.EventName}() : {@event.EventType}", font);
						result.Height += Convert.ToInt32(sizeF.Height);
						if (result.Width < sizeF.Width)
						{
							result.Width = Convert.ToInt32(sizeF.Width);
						}
					}
				}
			}
			// The extra three line heights of width leave room for the marker square and the left
			// margin. The extra two of height keep the body clear of the 24-pixel bottom margin
			// and the frame.
			result.Width += 3 * rectSize;
			result.Height += 2 * rectSize;
			return result;
		}
	}
}
