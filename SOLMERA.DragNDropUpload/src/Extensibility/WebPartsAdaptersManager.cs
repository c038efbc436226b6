/*
 * Keeps one process-wide registry of web part adapters behind a single lock. Adapters are
 * registered as instances through InitAdapters or by assembly-qualified type name through
 * InitAdaptersDynamically. If the registry is still empty at lookup, OnAdaptersInitCallback is
 * raised so that subscribers can register them. GetTargetData then lets the first adapter that
 * supports the web part build the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls.WebParts;
using SOLMERA.DragNDropUpload.Utils;
using System.Diagnostics;

namespace SOLMERA.DragNDropUpload.Extensibility
{
    public static class WebPartsAdaptersManager
    {
        static List<IWebPartAdapter> adapters = new List<IWebPartAdapter>();

        static object sync = new object();

        public static event Action OnAdaptersInitCallback;

        public static UploadTargetData GetTargetData(WebPart webPart)
        {
            var adaptersArray = GetAdaptersArray();

            // Registration order decides priority; when no adapter supports the web part, the
            // method returns null.
            var targetAdapter = adaptersArray.FirstOrDefault(a => a.IsWebPartSupported(webPart));
            UploadTargetData tdata = null;

            if (targetAdapter != null)
            {
                tdata = targetAdapter.GetTargetData(webPart, adaptersArray);
            }

            return tdata;
        }

        static IWebPartAdapter[] GetAdaptersArray()
        {
            IWebPartAdapter[] result = null;

            lock (sync)
            {
                if (adapters.Count == 0)
                {
                    // The callback runs while sync is held; a handler that calls InitAdapters on
                    // the same thread re-enters the lock, since Monitor locks are reentrant.
                    OnAdaptersInitCallback();
                }

                // A copy is returned so adapters can be queried outside the lock while other
                // threads register more.
                result = adapters.ToArray();
            }

            return result;
        }

        public static void InitAdapters(params IWebPartAdapter[] newAdapters)
        {
            lock (sync)
            {
                foreach (var newAdapter in newAdapters)
                {
                    // Duplicates are judged by the adapter's Equals, which is reference equality
                    // unless overridden.
                    if (!adapters.Contains(newAdapter))
                    {
                        adapters.Add(newAdapter);
                    }
                }
            }
        }

        public static void InitAdaptersDynamically(params string[] assemblyQualifiedAdapterClasses)
        {
            lock (sync)
            {
                foreach (var adapterClass in assemblyQualifiedAdapterClasses)
                {
                    var alreadyAdded = false;

                    foreach (var adapter in adapters)
                    {
                        var typeAQ = adapter.GetType().AssemblyQualifiedName;
                        // A name is skipped when an adapter with the same assembly-qualified type
                        // name, compared case-insensitively, is already registered.
                        if (typeAQ.Equals(adapterClass, StringComparison.InvariantCultureIgnoreCase))
                        {
                            alreadyAdded = true;
                            break;
                        }
                    }

                    if (alreadyAdded)
                        continue;

                    try
                    {
                        var adapterType = Type.GetType(adapterClass);
                        // An unresolvable name makes Type.GetType return null and CreateInstance
                        // throw; that failure and any constructor failure are traced and skipped
                        // so the remaining names still load, and a type that does not implement
                        // IWebPartAdapter is skipped.
                        var adapterInstance = Activator.CreateInstance(adapterType) as IWebPartAdapter;

                        if (adapterInstance == null)
                            continue;

                        adapters.Add(adapterInstance);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex);
                    }
                }
            }
        }
    }
}
