/*
 * XML root named "SceneFile". Name and bounds are attributes, appearances and part names are
 * wrapped lists, and the instance tree sits under "Root".
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Android.OS;
using Android.Util;

namespace GalviRen.Core.Download.Data
{
	[Serializable]
	[XmlType(TypeName="SceneFile")]
	public class XmlSceneFile 
	{	
		[XmlAttribute(AttributeName = "Name")]
		public string name { get; set; }

		[XmlAttribute(AttributeName = "BoundingBox")]
		public float[] boundingBox { get; set; }

		[XmlArray(ElementName = "Appearances")]
		public List<ComponentMaterial> appearances { get; set; }

		[XmlArray(ElementName = "Parts")]
		public List<String> parts { get; set; }
	
		[XmlElement(ElementName = "Root")]
		public ComponentInstance root { get; set; }
	}
}
