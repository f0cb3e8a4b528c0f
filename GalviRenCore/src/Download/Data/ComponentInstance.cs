/*
 * XML-serialisable node of a scene tree, named "Instance". Scalar fields are attributes, and
 * children nest recursively inside an "Instances" element.
 */
using System;
using System.Xml.Serialization;

namespace GalviRen.Core.Download.Data
{
    [Serializable]
    [XmlType(TypeName = "Instance")]
    public class ComponentInstance
	{
		[XmlAttribute(AttributeName = "Id")]
		public int Id;

		[XmlAttribute(AttributeName = "Name")]
		public string Name;

		[XmlAttribute(AttributeName = "Transform")]
		public float[] Transform;

		[XmlAttribute(AttributeName = "Appearance")]
		public string Appearance;

		[XmlAttribute(AttributeName = "Type")]
		public ComponentType ComponentType;

		/// <summary>
		/// With IsNullable false, a null array writes no "Instances" element.
		/// </summary>
		[XmlArray(ElementName = "Instances", IsNullable = false)]
		public ComponentInstance[] Instances;
    }
}
