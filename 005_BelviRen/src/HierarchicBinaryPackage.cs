/*
 * Presents several packages as one, searching them in the order they were added. The first package
 * that yields a non-null resource or entry list wins. Disposing it disposes every child package.
 */
using System;
using System.Collections.Generic;
using Pulse.Resource.Package;

namespace BelviRen
{
    internal class HierarchicBinaryPackage : Package
    {
        private List<Package> _packages = new List<Package>();

        public void Add(Package package)
        {
            // Null packages are ignored, so the search loops never meet a null entry.
            if (package != null)
            {
                _packages.Add(package);
            }
        }

        public override object ReadResource(Type type, string name)
        {
            object resource = null;
            for (int i = 0; i < _packages.Count; i++)
            {
                Package package = _packages[i];
                // An exception from one package is swallowed and the next package is tried. The
                // result is null if none succeeds.
                try
                {
                    resource = package.ReadResource(type, name);
                }
                catch
                {
                }

                if (resource != null)
                {
                    break;
                }
            }

            return resource;
        }

        public override string[] GetEntries(Type type)
        {
            string[] entries = null;
            for (int i = 0; i < _packages.Count; i++)
            {
                Package package = _packages[i];
                // Unlike ReadResource, exceptions here are not caught.
                entries = package.GetEntries(type);
                if (entries != null)
                {
                    break;
                }
            }

            return entries;
        }

        protected override void Dispose(bool disposing)
        {
            if (_packages != null)
            {
                foreach (Package package in _packages)
                {
                    package.Dispose();
                }

                // Setting the list to null makes a second Dispose call do nothing.
                _packages = null;
            }
        }
    }
}
