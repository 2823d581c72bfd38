using System;
using System.Collections.Generic;
using TalreLin.Geometry.Json;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements
{
    /// <summary>
    /// Decodes an element of any kind: the saved "m_Name" is the element's class name, which
    /// picks the class to build before the element decodes itself.
    /// </summary>
    public class ElementFactory : IJsonSerializable<ElementBase>
    {
        private static ElementFactory instance;
        public static ElementFactory Instance { get { return instance ?? (instance = new ElementFactory()); } }

        private static Dictionary<string, Type> elementTypes;

        /// <summary>
        /// A new element of the class named _TypeName, or null when no element class has that name.
        /// </summary>
        public static ElementBase Create(string _TypeName)
        {
            if (elementTypes == null)
            {
                elementTypes = new Dictionary<string, Type>();
                foreach (Type type in typeof(ElementBase).Assembly.GetTypes())
                {
                    if (typeof(ElementBase).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        elementTypes[type.Name] = type;
                    }
                }
            }

            Type elementType;
            if (_TypeName == null || !elementTypes.TryGetValue(_TypeName, out elementType))
            {
                Debug.LogError("ElementFactory: no element class named " + _TypeName);
                return null;
            }
            return (ElementBase)Activator.CreateInstance(elementType);
        }

        public ElementBase Deserialize(Dictionary<string, object> data)
        {
            JsonRequest request = new JsonRequest(data);
            ElementBase element = Create(request.RequiredStringField("m_Name"));
            if (element == null)
                return null;
            return element.Deserialize(data);
        }
        public string Serialize() { throw new System.NotSupportedException(); }
        public Dictionary<string, object> GetData() { throw new System.NotSupportedException(); }
    }
}
