/*
 * Reflection and physics helpers. One lists every loaded type that declares an attribute itself,
 * ignoring inherited ones because inherit is false. The other lists what a ray hits, nearest
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityCore.Utils
{
    public static class Util
    {
        public static IEnumerable<Type> GetAllTypesWithAttribute(Type attributeType)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsDefined(attributeType, false));
        }

        /// <summary>
        /// The objects whose colliders the ray passes through, nearest first.
        /// </summary>
        public static IEnumerable<GameObject> GetClickableObjectsAlongRay(Ray ray)
        {
            // Unity gives RaycastAll hits in no set order, hence the sort by distance.
            return Physics.RaycastAll(ray)
                .OrderBy(hit => hit.distance)
                .Select(hit => hit.collider.gameObject);
        }
    }
}
