/*
 * XML-serialisable appearance named "Appearance", with every field written as an attribute.
 */
using System;
using System.Xml.Serialization;

namespace GalviRen.Core.Download.Data
{
	[Serializable]
	[XmlType(TypeName="Appearance")]
	public class ComponentMaterial
	{
		[XmlAttribute(AttributeName = "Name")]
		public string Name;

		/// <summary>
		/// An array attribute is written by XmlSerializer as a whitespace-separated list of values.
		/// </summary>
		[XmlAttribute(AttributeName = "Color")]
		public float[] Color;

		[XmlAttribute(AttributeName = "AmbientIntensity")]
		public float AmbientIntensity;

		[XmlAttribute(AttributeName = "DiffuseIntensity")]
		public float DiffuseIntensity;

		[XmlAttribute(AttributeName = "SpecularIntensity")]
		public float SpecularIntensity;

		[XmlAttribute(AttributeName = "Reflectivity")]
		public float Reflectivity;

		[XmlAttribute(AttributeName = "ScaleFactor")]
		public float ScaleFactor;

		[XmlAttribute(AttributeName = "Angle")]
		public float Angle;

		[XmlAttribute(AttributeName = "TextureName")]
		public string TextureName;
	}
}
