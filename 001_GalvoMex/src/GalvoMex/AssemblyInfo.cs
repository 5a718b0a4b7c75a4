using System;
using System.Collections.Generic;
using System.Reflection;

namespace GalvoMex
{
    internal class AssemblyInfo : IAssemblyInfo
    {
        private readonly Dictionary<string, string> _attributeValueCache = null;
        private readonly Assembly _assembly = null;
        private readonly object _attributeValueCacheLock = new object();

        public AssemblyInfo(Assembly assembly)
        {
            _attributeValueCache = new Dictionary<string, string>();
            _assembly = assembly;
        }

        private string GetAssemblyCustomAttribute<TAttribute>(string property) where TAttribute : Attribute
        {
            string value = null;

            var attributes = _assembly.GetCustomAttributes(typeof(TAttribute), false);
            if ((attributes != null) && (attributes.Length > 0))
            {
                var propertyInfo = attributes[0].GetType().GetProperty(property);
                value = propertyInfo.GetValue(attributes[0], null).ToString();
            }
            else
            {
                value = string.Empty;
            }

            return value;
        }

        private string GetAssemblyVersion(string property)
        {
            string value = null;

            value = _assembly.GetName().Version.ToString();

            return value;
        }

        private string GetAssemblyLocation(string dummy)
        {
            string value = null;

            value = _assembly.Location;

            return value;
        }

        private string GetAssemblyDirectory(string dummy)
        {
            string value = null;

            value = System.IO.Path.GetDirectoryName(_assembly.Location);

            return value;
        }

        private string GetAssemblyFileName(string dummy)
        {
            string value = null;

            value = System.IO.Path.GetFileName(_assembly.Location);

            return value;
        }

        private string GetInfo(string propertyKey, Func<string, string> getPropertyMethod)
        {
            string value;
            try
            {
                if (!_attributeValueCache.TryGetValue(propertyKey, out value))
                {
                    if (_assembly != null)
                    {
                        value = getPropertyMethod.Invoke(propertyKey);
                    }
                    else
                    {
                        value = "Invalid assembly";
                    }

                    if (value == null)
                    {
                        value = string.Empty;
                    }

                    lock (_attributeValueCacheLock)
                    {
                        bool existsInCache = _attributeValueCache.ContainsKey(propertyKey);
                        if (!existsInCache)
                        {
                            _attributeValueCache.Add(propertyKey, value);
                        }
                    }
                }
            }
            catch
            {
                value = "Invalid assembly";
            }

            return value;
        }

        public string Title
        {
            get
            {
                return GetInfo("Title", GetAssemblyCustomAttribute<AssemblyTitleAttribute>);
            }
        }

        public string Copyright
        {
            get
            {
                return GetInfo("Copyright", GetAssemblyCustomAttribute<AssemblyCopyrightAttribute>);
            }
        }

        public string FileVersion
        {
            get
            {
                return GetInfo("Version", GetAssemblyCustomAttribute<AssemblyFileVersionAttribute>);
            }
        }

        public string Product
        {
            get
            {
                return GetInfo("Product", GetAssemblyCustomAttribute<AssemblyProductAttribute>);
            }
        }

        public string Company
        {
            get
            {
                return GetInfo("Company", GetAssemblyCustomAttribute<AssemblyCompanyAttribute>);
            }
        }

        public string Description
        {
            get
            {
                return GetInfo("Description", GetAssemblyCustomAttribute<AssemblyDescriptionAttribute>);
            }
        }

        public string Trademark
        {
            get
            {
                return GetInfo("Trademark", GetAssemblyCustomAttribute<AssemblyTrademarkAttribute>);
            }
        }

        public string InformationalVersion
        {
            get
            {
                return GetInfo("InformationalVersion", GetAssemblyCustomAttribute<AssemblyInformationalVersionAttribute>);
            }
        }

        public string Version
        {
            get
            {
                return GetInfo("AssemblyVersion", GetAssemblyVersion);
            }
        }

        public string Location
        {
            get
            {
                return GetInfo("AssemblyCodepase", GetAssemblyLocation);
            }
        }

        public string Directory
        {
            get
            {
                return GetInfo("AssemblyDirectory", GetAssemblyDirectory);
            }
        }

        public string FileName
        {
            get
            {
                return GetInfo("AssemblyFileName", GetAssemblyFileName);
            }
        }
    }

    public static class AssemblyInfoFactory
    {
        private static AssemblyInfo _ForEntryAssembly = null;

        public static IAssemblyInfo ForEntryAssembly()
        {
            if (_ForEntryAssembly == null)
            {
                var assembly = Assembly.GetEntryAssembly();
                bool isAssemblyValid = (assembly != null);
                if (isAssemblyValid)
                {
                    _ForEntryAssembly = new AssemblyInfo(assembly);
                }
            }

            if (_ForEntryAssembly == null)
            {
                return ForExecutingAssembly();
            }
            else
            {
                return _ForEntryAssembly;
            }
        }

        public static IAssemblyInfo ForExecutingAssembly()
        {
            return new AssemblyInfo(Assembly.GetExecutingAssembly());
        }

        public static IAssemblyInfo ForCallingAssembly()
        {
            return new AssemblyInfo(Assembly.GetCallingAssembly());
        }

        public static IAssemblyInfo ForAssembly(Assembly assembly)
        {
            return new AssemblyInfo(assembly);
        }
    }

    [Obsolete("Use AssemblyInfoFactory to create instances instead.")]
    public static class EntryAssemblyInfo
    {
        private static readonly IAssemblyInfo _Instance = new AssemblyInfo(Assembly.GetEntryAssembly());
        public static IAssemblyInfo Instance { get { return _Instance; } }
    }
}
