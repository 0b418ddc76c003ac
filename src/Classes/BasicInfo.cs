/*
 * Holds one member entry of a reflected type: its kind, its name, the name of its type, and the
 * label drawn in a diagram. The constructor builds the label from the kind.
 */
using System;

namespace ClassDiagramGen.Classes
{
	public class BasicInfo
	{
		public enum BasicInfoType
		{
			NotSet = 0,
			Fields,
			Properties,
			Constructor,
			Methods,
			Events,
		}

		public BasicInfoType InfoType { get; set; } = BasicInfoType.Fields;
		public string BasicName { get; set; }
		public string BasicType { get; set; }
		public string DisplayName { get; set; }

		public BasicInfo() { }

		public BasicInfo(BasicInfoType infoType, string basicName, Type basicType)
		{
			InfoType = infoType;
			BasicName = basicName;
			// A null type gives an empty type name.
			BasicType = basicType != null ? basicType.Name : "";

			switch (infoType)
			{
				case BasicInfoType.Fields:
					DisplayName = string.Format("{0}", BasicName);
					break;
				case BasicInfoType.Properties:
					DisplayName = string.Format("{0}", BasicName);
					break;
				case BasicInfoType.Constructor:
					DisplayName = string.Format("{0}()", BasicName);
					break;
				case BasicInfoType.Methods:
					// For example, a method named Save that returns Boolean gets the label
					// "Save(): Boolean".
					DisplayName = string.Format("{0}(): {1}", BasicName, BasicType);
					break;
				case BasicInfoType.Events:
					DisplayName = string.Format("{0}", BasicName);
					break;
				default:
					break;
			}
		}
	}
}
