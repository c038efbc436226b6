/*
 * Checks whether an assembly is loaded into the current application domain, either by its exact
 * full name or by a fragment of it.
 */
using System;
using System.Reflection;

namespace SOLMERA.DragNDropUpload.Utils
{
    public static class AssebliesDetector
    {
        public static bool IsLoaded(string assemblyName)
        {
            bool Found = false;

            //cycle through all currently loaded assemblies
            foreach (Assembly currentassembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // The whole display name, including version, culture and public key token, must
                // match, ignoring case; a bare short name finds nothing.
                if (currentassembly.FullName.Equals(assemblyName, StringComparison.InvariantCultureIgnoreCase))
                {
                    Found = true;
                }
            }
            return Found;
        }

        public static bool IsLoadedAny(string assemblyNamePart)
        {
            assemblyNamePart = assemblyNamePart.ToLowerInvariant();

            bool Found = false;
            //cycle through all currently loaded assemblies
            foreach (Assembly currentassembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Matching is a case-insensitive substring test on the full name, so an empty part
                // matches any loaded assembly.
                if (currentassembly.FullName.ToLowerInvariant().Contains(assemblyNamePart))
                {
                    Found = true;
                }
            }
            return Found;
        }
    }
}
