/*
 * Loads an assembly by path, turns its selected public types into ClassInfo entries, draws each
 * entry as a PNG box diagram, and inserts a remark above matching declarations in C# source files.
 * AnalyzeDLL replaces the shared ClassList and CDAssembly on every call. GeneratesClassDiagram
 * sizes one ClassInfo with CalculateSize, which follows the same row layout, then paints a header
 * and one band per member kind using the static colors and font size. RemarkAllImages pairs each
 * PNG in a folder with a .cs file of the same base name and writes text built from the
 * RemarkTemplate setting. Failures are reported through ErrorOccurred and successes through
 * DiagramDone and RemarkDone.
 */
using ClassDiagramGen.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ClassDiagramGen.Classes
{
	public static class CDGenerator
	{
		/// <summary>
		/// Receives the failing class from GeneratesClassDiagram, and null when the failure comes
		/// from RemarkAllImages.
		/// </summary>
		public delegate void ErrorOccurredDelegate(Exception ex, ClassInfo classInfo);
		public static event ErrorOccurredDelegate ErrorOccurred;

		/// <summary>
		/// Raised only after a PNG has been saved.
		/// </summary>
		public delegate void DiagramDoneDelegate(ClassInfo classInfo);
		public static event DiagramDoneDelegate DiagramDone;

		/// <summary>
		/// Raised for each class whose source file was found, even when the remark was already
		/// there and nothing was written.
		/// </summary>
		public delegate void RemarkDoneDelegate(string className);
		public static event RemarkDoneDelegate RemarkDone;

		private static Assembly CDAssembly { get; set; }
		/// <summary>
		/// AnalyzeDLL assigns a new list here rather than clearing the old one.
		/// </summary>
		public static List<ClassInfo> ClassList = new List<ClassInfo>();
		public static Color ConstructorColor { get; set; } = Color.LightGray;
		public static Color FieldsColor { get; set; } = Color.Orange;
		public static Color PropertiesColor { get; set; } = Color.CornflowerBlue;
		public static Color MethodsColor { get; set; } = Color.Plum;
		public static Color EventsColor { get; set; } = Color.YellowGreen;
		public static Color ClassColor { get; set; } = Color.Silver;
		public static Color EnumColor { get; set; } = Color.MediumOrchid;
		public static Color AbstractClassColor { get; set; } = Color.LightSalmon;
		public static Color InterfaceColor { get; set; } = Color.MediumSeaGreen;
		public static Color StructColor { get; set; } = Color.MediumTurquoise;
		public static Color GradientEndColor { get; set; } = Color.Gainsboro;
		/// <summary>
		/// Given in pixels. The measured height of the class name at this size becomes the row
		/// height for the whole layout.
		/// </summary>
		public static float FontSize { get; set; } = 26.0f;

		/// <summary>
		/// An empty or missing path leaves ClassList empty and CDAssembly null without raising an
		/// error.
		/// </summary>
		public static void AnalyzeDLL(string dllLocation, bool excludeServices = false, bool excludeCLR = true)
		{
			string assemblyName = "";
			Type[] types = null;

			// reset if not empty
			ClassList = new List<ClassInfo>();
			CDAssembly = null;

			try
			{
				if (dllLocation != String.Empty && File.Exists(dllLocation))
				{
					CDAssembly = Assembly.LoadFrom(dllLocation);
					if (CDAssembly.FullName != "")
					{
						// The simple name is the text before the first comma of FullName, so
						// "MyLib, Version=..." gives "MyLib". A type is kept only if its namespace
						// contains this name.
						assemblyName = CDAssembly.FullName.Substring(0, CDAssembly.FullName.IndexOf(","));
						types = CDAssembly.GetTypes();
						if (types != null)
						{
							foreach (Type type in types)
							{
								// A type is skipped when it has no namespace, is not visible, has
								// "Metadata" in its full name, or has a namespace lacking the
								// assembly name. It is also skipped for "Service." when
								// excludeServices is set, or when its name has angle brackets.
								if (type.Namespace != null)
								{
									if (!type.IsVisible) { continue; }
									if (!type.FullName.Contains("Metadata"))
									{
										if (type.Namespace.Contains(assemblyName))
										{
											if (excludeServices && type.FullName.Contains("Service.")) { continue; }
											if (!type.FullName.Contains("<") && !type.FullName.Contains(">"))
											{
												// Only the file name is passed, because ClassInfo
												// compares it with each member's Module.ScopeName
												// when excludeCLR is set.
												ClassList.Add(new ClassInfo(Path.GetFileName(dllLocation), type, excludeCLR));
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// When ClassInformation is null or empty, the bitmap stays 10x10, so the size check below
		/// skips saving.
		/// </summary>
		public static void GeneratesClassDiagram(ClassInfo classInfo, string outputPath, bool includeProperties = true, bool includeMethods = true, bool includeEvents = true, bool includeFields = true, bool includeConstructor = true)
		{
			int sizeFromTop = 0;
			int sizeFromSection = 0;
			int rectSize = 0;
			bool includeInfo = false;

			List<BasicInfo> sortedClassInfo;
			Size objectDimensions = new Size(10, 10);
			BasicInfo.BasicInfoType previousInfoType = BasicInfo.BasicInfoType.NotSet;

			Color rectColor = Color.Black;
			Color fillColor = Color.Silver;

			// This small bitmap exists only to supply a Graphics object for measuring. It is
			// replaced once the size is known.
			Bitmap image = new Bitmap(10, 10);
			
			SizeF textSize = new SizeF(0, 0);

			FontFamily fontFamily = new FontFamily("Arial");
			Font font = new Font(fontFamily, FontSize, FontStyle.Regular, GraphicsUnit.Pixel);
			Font boldFont = new Font(fontFamily, FontSize, FontStyle.Bold, GraphicsUnit.Pixel);

			SolidBrush textBrush = new SolidBrush(Color.Black);
			SolidBrush infoBrush = new SolidBrush(Color.White);
			SolidBrush rectBrush = new SolidBrush(Color.FromArgb(150, Color.LightGray));

			try
			{
				if ((classInfo.ClassInformation != null) && (classInfo.ClassInformation.Count > 0))
				{
					// CalculateSize disposes the Graphics object it receives, so a fresh one is
					// opened for drawing below.
					objectDimensions = CalculateSize(classInfo, Graphics.FromImage(image), font, includeProperties, includeMethods, includeEvents, includeFields, includeConstructor);
					Bitmap placeholder = image;
					image = new Bitmap(objectDimensions.Width, objectDimensions.Height);
					placeholder.Dispose();

					// select header color
					switch (classInfo.ClassDefinitionType)
					{
						case ClassInfo.ClassType.Class:
							fillColor = ClassColor;
							break;
						case ClassInfo.ClassType.Enum:
							fillColor = EnumColor;
							break;
						case ClassInfo.ClassType.AbstractClass:
							fillColor = AbstractClassColor;
							break;
						case ClassInfo.ClassType.Interface:
							fillColor = InterfaceColor;
							break;
						case ClassInfo.ClassType.Struct:
							fillColor = StructColor;
							break;
						default:
							fillColor = Color.Silver;
							break;
					}

					// At an angle of 0 degrees, the gradient runs left to right from the kind
					// color to GradientEndColor, both at alpha 100.
					LinearGradientBrush fillBrush = new LinearGradientBrush(new Rectangle(0, 0, objectDimensions.Width, objectDimensions.Height), Color.FromArgb(100, fillColor), Color.FromArgb(100, GradientEndColor), 0f);

					using (Graphics graphics = Graphics.FromImage(image))
					{
						textSize = graphics.MeasureString(classInfo.ClassName, font);
						// The row height: every line, heading band and marker is spaced by it. The
						// header takes three rows, so a 30-pixel row starts the white body at
						// y=90.
						rectSize = Convert.ToInt16(textSize.Height);
						sizeFromTop = 3 * rectSize;

						// The shadow path, shifted 2 px, is filled first and the box is filled
						// over it, so the shadow shows only along the right and bottom edges.
						GraphicsPath path = RoundedRectangle.Create(0, 0, objectDimensions.Width - 7, objectDimensions.Height - 7, 5);
						GraphicsPath path2 = RoundedRectangle.Create(2, 2, objectDimensions.Width - 5, objectDimensions.Height - 5, 5);
						graphics.FillPath(rectBrush, path2);
						graphics.FillPath(fillBrush, path);
						// The white body runs from the end of the header to 24 px above the bottom
						// of the bitmap.
						graphics.FillRectangle(infoBrush, new Rectangle(0, sizeFromTop, objectDimensions.Width - 6, objectDimensions.Height - (sizeFromTop + 24)));
						using (Pen pen = new Pen(textBrush, 1)) { graphics.DrawPath(pen, path); }
						path.Dispose();
						path2.Dispose();
						fillBrush.Dispose();

						graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
						sizeFromSection = 6;

						// The name is drawn bold at y=6, and the kind string goes one row lower.
						graphics.DrawString(classInfo.ClassName, boldFont, textBrush, 10, sizeFromSection);
						sizeFromSection += rectSize;
						graphics.DrawString(classInfo.ClassDefinitionType.ToString(), font, textBrush, 10, sizeFromSection);

						if (classInfo.ClassInformation != null)
						{
							if (classInfo.ClassInformation.Count > 0)
							{
								// Sorting follows the enum order (Fields, Properties, Constructor,
								// Methods, Events) and then the name, so each kind forms one
								// contiguous section.
								sortedClassInfo = classInfo.ClassInformation.OrderBy(m => m.InfoType).ThenBy(m => m.BasicName).ToList();

								foreach (BasicInfo info in sortedClassInfo)
								{
									// A heading is drawn only when the kind changes. The
									// includeInfo value chosen here then applies to every entry of
									// that kind.
									if (previousInfoType != info.InfoType)
									{
										switch (info.InfoType)
										{
											case BasicInfo.BasicInfoType.Fields:
												rectColor = FieldsColor;
												includeInfo = includeFields;
												break;
											case BasicInfo.BasicInfoType.Properties:
												rectColor = PropertiesColor;
												includeInfo = includeProperties;
												break;
											case BasicInfo.BasicInfoType.Constructor:
												rectColor = ConstructorColor;
												includeInfo = includeConstructor;
												break;
											case BasicInfo.BasicInfoType.Methods:
												rectColor = MethodsColor;
												includeInfo = includeMethods;
												break;
											case BasicInfo.BasicInfoType.Events:
												rectColor = EventsColor;
												includeInfo = includeEvents;
												break;
											default:
												break;
										}

										if (includeInfo)
										{
											// One blank row precedes each heading. With 30-pixel
											// rows, the kind text sits at y=36, so the first
											// heading lands at y=96.
											sizeFromSection += 2 * rectSize;
											graphics.DrawString(info.InfoType.ToString(), boldFont, textBrush, 10, sizeFromSection);
											// The band is filled after the heading text, but at
											// alpha 100, so the text still shows through.
											using (SolidBrush headingBrush = new SolidBrush(Color.FromArgb(100, rectColor))) { graphics.FillRectangle(headingBrush, new Rectangle(0, sizeFromSection, objectDimensions.Width - 6, rectSize)); }
										}

										previousInfoType = info.InfoType;
									}

									if (includeInfo)
									{
										sizeFromSection += rectSize;

										// The marker square is inset 2 px with side rectSize - 4,
										// drawn in the section color. The label starts at x =
										// rectSize + 8 to clear it.
										using (SolidBrush markerBrush = new SolidBrush(rectColor)) { graphics.FillRectangle(markerBrush, new Rectangle(12, sizeFromSection + 2, rectSize - 4, rectSize - 4)); }
										using (Pen markerPen = new Pen(textBrush, 1)) { graphics.DrawRectangle(markerPen, new Rectangle(12, sizeFromSection + 2, rectSize - 4, rectSize - 4)); }

										graphics.DrawString(info.DisplayName, font, textBrush, rectSize + 8, sizeFromSection);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The exception is reported and not rethrown. A bitmap that was already resized
				// still passes the check below and is saved.
				if (ErrorOccurred != null) { ErrorOccurred(ex, classInfo); }
				Console.WriteLine(ex.Message);
			}

			// The check passes only when the bitmap was resized to the measured layout. The file
			// is named after ClassName, which RemarkAllImages uses to find the source file.
			if ((image != null) && (image.Width > 10 && image.Height > sizeFromTop + 24))
			{
				image.Save(Path.Combine(outputPath, string.Format("{0}.png", classInfo.ClassName)), ImageFormat.Png);
				if (DiagramDone != null) { DiagramDone(classInfo); }
			}

			image.Dispose();
			boldFont.Dispose();
			font.Dispose();
			fontFamily.Dispose();
			textBrush.Dispose();
			infoBrush.Dispose();
			rectBrush.Dispose();
		}

		/// <summary>
		/// Nothing happens when imagesPath does not exist. Source files are looked up in
		/// FileUtils.files by exact name, and the first match is used.
		/// </summary>
		public static void RemarkAllImages(string codePath, string imagesPath)
		{
			string template;
			string rawClassText = "";
			string insertParse = "";
			string remarkText = "";

			string newContent = "";
			string currentClassName = "";

			int currentLocation = 0;

			template = ClassDiagramGen.Properties.Settings.Default.RemarkTemplate;

			if (Directory.Exists(imagesPath))
			{
				DirectoryInfo directoryInfo = new DirectoryInfo(codePath);
				FileUtils.GetAllFilesInDir(directoryInfo, "*.cs");

				foreach (string imageFile in Directory.GetFiles(imagesPath, "*.png"))
				{
					currentLocation = 0;
					try
					{
						// Every ".png" in the file name is removed, so "Order.png" gives the class
						// name "Order".
						currentClassName = Path.GetFileName(imageFile).Replace(".png", "");

						FileInfo fileInfo = FileUtils.files.Where(f => f.Name == string.Format("{0}.cs", currentClassName)).FirstOrDefault();
						if (fileInfo != null)
						{
							using (StreamReader readtext = new StreamReader(fileInfo.FullName))
							{
								rawClassText = readtext.ReadToEnd();
								readtext.Close();

								// The declaration forms are tried in this order, and the first one
								// found in the file decides where the remark is inserted.
								if (rawClassText.Contains(string.Format("public class {0}", currentClassName)))
								{
									insertParse = string.Format("public class {0}", currentClassName);
								}
								else if (rawClassText.Contains(string.Format("public partial class {0}", currentClassName)))
								{
									insertParse = string.Format("public partial class {0}", currentClassName);
								}
								else if (rawClassText.Contains(string.Format("public static class {0}", currentClassName)))
								{
									insertParse = string.Format("public static class {0}", currentClassName);
								}
								else if (rawClassText.Contains(string.Format("public sealed class {0}", currentClassName)))
								{
									insertParse = string.Format("public sealed class {0}", currentClassName);
								}
								else if (rawClassText.Contains(string.Format("public interface {0}", currentClassName)))
								{
									insertParse = string.Format("public interface {0}", currentClassName);
								}
								else if (rawClassText.Contains(string.Format("public abstract class {0}", currentClassName)))
								{
									insertParse = string.Format("public abstract class {0}", currentClassName);
								}
								else if (rawClassText.Contains(string.Format("public struct {0}", currentClassName)))
								{
									insertParse = string.Format("public struct {0}", currentClassName);
								}
								else if (rawClassText.Contains(string.Format("public enum {0}", currentClassName)))
								{
									insertParse = string.Format("public enum {0}", currentClassName);
								}
								else
								{
									// Fallback used for declarations not matched above.
									insertParse = string.Format("public {0}", currentClassName);
								}
								// The remark goes immediately before the matched declaration text.
								currentLocation = rawClassText.IndexOf(insertParse);

								// The template's {0} receives the class name. The trailing newline
								// and tab keep the declaration indented on its own line after the
								// remark.
								remarkText = string.Format("{0}{1}{2}", string.Format(template, currentClassName), Environment.NewLine, "\t");

								// Files that already hold the exact remark are left untouched, so
								// repeated runs do not stack remarks.
								if (!rawClassText.Contains(remarkText))
								{
									newContent = rawClassText.Insert(currentLocation, remarkText);

									using (StreamWriter outputFile = new StreamWriter(fileInfo.FullName, false))
									{
										// WriteLine adds one newline at the end of the rewritten
										// file.
										outputFile.WriteLine(newContent);
										outputFile.Close();
									}
								}

								if (RemarkDone != null) { RemarkDone(currentClassName); }
							}
						}
					}
					catch (Exception e)
					{
						// A failure affects only the current image, and the loop moves on to the
						// next PNG.
						Console.WriteLine(e.Message);
						if (ErrorOccurred != null) { ErrorOccurred(e, null); }
					}
				}
			}
		}

		/// <summary>
		/// Mirrors the drawing layout: three header rows, two rows per included section heading,
		/// one row per included entry, and one spare row. The width is the widest text plus two
		/// rows of padding.
		/// </summary>
		private static Size CalculateSize(ClassInfo classInfo, Graphics graphics, Font font, bool includeProperties = true, bool includeMethods = true, bool includeEvents = true, bool includeFields = true, bool includeConstructor = true)
		{
			Size aproxSize = new Size(0, 0);

			SizeF textSize = new SizeF(0, 0);
			BasicInfo.BasicInfoType previousInfoType = BasicInfo.BasicInfoType.NotSet;
			bool includeInfo = false;
			int rectSize = 0;

			// Disposes the Graphics object supplied by the caller.
			using (Graphics g = graphics)
			{
				textSize = g.MeasureString(classInfo.ClassName, font);
				rectSize = Convert.ToInt16(textSize.Height);
				// The name is drawn bold, so its width is measured in bold.
				using (Font boldFont = new Font(font, FontStyle.Bold))
				{
					aproxSize.Width = Convert.ToInt32(g.MeasureString(classInfo.ClassName, boldFont).Width);
				}
				aproxSize.Height += 3 * rectSize; // header + rect + rect

				if (classInfo.ClassInformation != null)
				{
					if (classInfo.ClassInformation.Count > 0)
					{
						foreach (BasicInfo ci in classInfo.ClassInformation.OrderBy(ci => ci.InfoType))
						{
							if (previousInfoType != ci.InfoType)
							{
								switch (ci.InfoType)
								{
									case BasicInfo.BasicInfoType.Fields:
										includeInfo = includeFields;
										break;
									case BasicInfo.BasicInfoType.Properties:
										includeInfo = includeProperties;
										break;
									case BasicInfo.BasicInfoType.Constructor:
										includeInfo = includeConstructor;
										break;
									case BasicInfo.BasicInfoType.Methods:
										includeInfo = includeMethods;
										break;
									case BasicInfo.BasicInfoType.Events:
										includeInfo = includeEvents;
										break;
									default:
										break;
								}

								// previousInfoType is updated only for included kinds, so entries
								// of an excluded kind rerun the switch and get the same false
								// result.
								if (includeInfo)
								{
									aproxSize.Height += (2 * rectSize);
									previousInfoType = ci.InfoType;
								}
							}

							if (includeInfo)
							{
								textSize = g.MeasureString(ci.DisplayName, font);
								aproxSize.Height += rectSize;

								if (aproxSize.Width < textSize.Width)
								{
									aproxSize.Width = Convert.ToInt32(textSize.Width);
								}
							}
						}
					}
				}
			}

			// With 30-pixel rows, 200-pixel widest text, and two sections holding three entries,
			// the width is 200+60=260 and the height is 90+120+90+30=330.
			aproxSize.Width += (2 * rectSize);
			aproxSize.Height += rectSize; // each line adds a little bit extra to the height so adding a *bit* extra to the height makes sure it fits

			return aproxSize;
		}
	}
}
