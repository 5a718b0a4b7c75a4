using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace GalvoMex
{
    internal class AssemblyInfo : IAssemblyInfo
    {
        #region Constructors
        /// <summary>
        /// 只有一个构造函数可以用来创建类的实例，以防止外部无效的调用
        /// </summary>
        /// <param name="assembly"></param>
        public AssemblyInfo(Assembly assembly)
        {
            _assembly = assembly;
            _attributeValueCache = new Dictionary<string, string>();
        }
        #endregion

        #region Methods
        #region Info related to AssemblyAttribute<.*>
        private string GetAssemblyCustomAttribute<TAttribute>(string property) where TAttribute : Attribute
        {
            string result = default(string); PropertyInfo propertyInfo = default(PropertyInfo);
            object[] attributes = _assembly.GetCustomAttributes(typeof(TAttribute), false);
            bool tryAgain = attributes == null || attributes.Length <= 0;
            if (tryAgain)
            {
                result = string.Empty;
            }
            else
            {
                // here, we know attributes contains inteligible elements
                propertyInfo = attributes[0].GetType().GetProperty(property.StartsWith("Assembly") ? property.Substring("Assembly".Length) : property);
                result = propertyInfo.GetValue(attributes[0], null).ToString();
            }
            return result;
        }
        #endregion

        #region Assembly related info
        private string GetAssemblyVersion(string property)
        {
            return _assembly.GetName().Version.ToString();
        }

        private string GetAssemblyLocation(string dummy)
        {
            return _assembly.Location;
        }

        private string GetAssemblyDirectory(string dummy)
        {
            return Path.GetDirectoryName(_assembly.Location);
        }

        private string GetAssemblyFileName(string dummy)
        {
            return Path.GetFileName(_assembly.Location);
        }
        #endregion

        #region Common info-retrieving method
        /// <summary>
        /// Retrieve assembly info (Title, Version, FileVersion, Product, Copyright, Company, Description, Trademark) and store them in a cache.
        /// If the value is already present in the cache, then will be directly retrieved from the cache.
        /// </summary>
        /// <param name="propertyKey">The key that identifies the assembly attribute's property to find</param>
        /// <param name="getPropertyMethod">The method to use to search for the attribute's property</param>
        /// <returns>The value attached to the key of the assembly attribute's property passed by parameter</returns>
        private string GetInfo(string propertyKey, Func<string, string> getPropertyMethod)
        {
            bool keyDoesNotExist = default(bool);
            string value;

            // try-catch needed because if the value for the assembly attribute could not be retrieved, an exception will be thrown
            try
            {
                if (!_attributeValueCache.TryGetValue(propertyKey, out value))
                {
                    // try retrieving value from system, but should need to be only once per assembly per session
                    value = _assembly != null ? getPropertyMethod(propertyKey) : string.Empty;
                    string s = value;

                    if (s == null)
                    {
                        s = string.Empty;
                    }

                    value = s;

                    lock (_attributeValueCacheLock)
                    {
                        keyDoesNotExist = !_attributeValueCache.ContainsKey(propertyKey);

                        if (keyDoesNotExist)
                        {
                            _attributeValueCache.Add(propertyKey, value);
                        }
                    }
                }
            }
            catch
            {
                value = string.Empty;
            }

            return value;
        }
        #endregion
        #endregion

        #region Properties
        #region Exposed assembly info, comming from AssemblyAttribute<.*>
        public string Title
        {
            get
            {
                return GetInfo("AssemblyTitle", GetAssemblyCustomAttribute<AssemblyTitleAttribute>);
            }
        }

        public string Copyright
        {
            get
            {
                return GetInfo("AssemblyCopyright", GetAssemblyCustomAttribute<AssemblyCopyrightAttribute>);
            }
        }

        public string FileVersion
        {
            get
            {
                return GetInfo("AssemblyFileVersion", key => GetAssemblyCustomAttribute<AssemblyFileVersionAttribute>("Version"));
            }
        }

        public string Product
        {
            get
            {
                return GetInfo("AssemblyProduct", GetAssemblyCustomAttribute<AssemblyProductAttribute>);
            }
        }

        public string Company
        {
            get
            {
                return GetInfo("AssemblyCompany", GetAssemblyCustomAttribute<AssemblyCompanyAttribute>);
            }
        }

        public string Description
        {
            get
            {
                return GetInfo("AssemblyDescription", GetAssemblyCustomAttribute<AssemblyDescriptionAttribute>);
            }
        }

        public string Trademark
        {
            get
            {
                return GetInfo("AssemblyTrademark", GetAssemblyCustomAttribute<AssemblyTrademarkAttribute>);
            }
        }

        public string InformationalVersion
        {
            get
            {
                return GetInfo("AssemblyInformationalVersion", GetAssemblyCustomAttribute<AssemblyInformationalVersionAttribute>);
            }
        }
        #endregion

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
                return GetInfo("AssemblyLocation", GetAssemblyLocation);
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
        #endregion

        #region Fields
        private readonly Assembly _assembly = null;
        private readonly Dictionary<string, string> _attributeValueCache;
        private readonly object _attributeValueCacheLock = new object();
        #endregion
    }
}
