using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace LivingOcean
{
    /// <summary>
    /// Wrapper around Crest OceanRenderer.
    /// Zero dependency on Crest's DLLs.
    /// </summary>
    internal static class CrestShim
    {
        private static Type _oceanRendererType;

        public static Type OceanRendererType
        {
            get
            {
                // The type found first is cached, so the assembly scan runs only until it
                // succeeds; a null result is not cached and every call rescans.
                if (_oceanRendererType != null) return _oceanRendererType;

                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // An assembly with a type that cannot load (a mod missing a dependency) still
                    // gives the types that did load; the failed ones are null.
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }

                    // Matches by simple name only, so the first loaded type called OceanRenderer
                    // in any assembly wins.
                    Type t = types
                        .FirstOrDefault(x => x != null && x.Name == "OceanRenderer");
                    if (t != null)
                    {
                        _oceanRendererType = t;
                        return t;
                    }
                }
                return null;
            }
        }

        public static UnityEngine.Object FindOceanRendererInstance()
        {
            if (OceanRendererType == null) return null;
            // Returns null when no renderer type is loaded or no instance exists in the scene yet.
            return UnityEngine.Object.FindObjectOfType(OceanRendererType);
        }

        public static Material GetOceanMaterial(UnityEngine.Object ocean)
        {
            if (ocean == null) return null;
            // Reads the material by property name through reflection; if the property is absent
            // the result is null rather than an exception.
            var prop = OceanRendererType.GetProperty("OceanMaterial");
            return prop?.GetValue(ocean) as Material;
        }

    }
}
