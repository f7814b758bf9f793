// Stand-in for Unity's UnityEngine.Resources.
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>All live objects of the type, scene objects and assets alike, active or not.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Engine.AllObjects.Where(type.IsInstanceOfType).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.AllObjects.OfType<T>().ToArray();
        }
    }
}
