using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Drawing;

namespace Alrodor.Common
{
    /// <summary>
    /// Provides Resource Management utility type services.
    /// </summary>
    public class ResourceManagement
    {
        /// <summary>
        /// Private Collection of cached resource Managers.
        /// </summary>
        private static Hashtable mResources = new Hashtable();

        /// <summary>
        /// Initializes a new instance of the ResourceManager class
        /// </summary>
        public ResourceManagement() 
        {
        }

        /// <summary>
        /// Resource Types available
        /// </summary>
        public enum ResourceType
        {
            TableColumnNames = 0,
            Other = 1
        }

        /// <summary>
        /// Retreives the requested key pair for requested ResourceType.
        /// </summary>
        /// <param name="resourceType">Type of resource.</param>
        /// <param name="key">KeyName of resource.</param>
        /// <returns>Value paired to requested resource key.</returns>
        public static string GetResource(ResourceType resourceType, string key)
        {
            string resourceValue = string.Empty;

            switch (resourceType)
            {
                case ResourceType.TableColumnNames:
                    resourceValue = ResourceManagement.GetResource("TableColumnNames", Assembly.GetExecutingAssembly(), key);
                    break;
                case ResourceType.Other:
                    resourceValue = string.Empty;
                    break;
            }

            return resourceValue;
        }

        /// <summary>
        /// Retreives the requested key pair for requested resource file / assembly name.
        /// </summary>
        /// <param name="resourceName">The name of a resource in the assembly resource file.</param>
        /// <param name="assembly">Assembly containing resource.</param>
        /// <param name="key">KeyName of resource.</param>
        /// <returns>Value paired to requested resource key.</returns>
        public static string GetResource(string resourceName, Assembly assembly, string key)
        {
            ResourceManager resource;
            string resourcePath = string.Format("{0}.Resources.{1}", assembly.GetName().Name, resourceName);

            if (mResources.ContainsKey(resourceName))
            {
                //If the New ResourceManager has already been created for this resource, get the existing instance.
                resource = (ResourceManager)mResources[resourceName];
            }
            else
            {
                //Create a new ResourceManager for given file / assembly resource name.
                resource = new ResourceManager(resourcePath, assembly);

                //Cache the New Resource so we do not have to keep retreiving the resource.
                mResources.Add(resourceName, resource);
            }

            try
            {
                return resource.GetString(key);
            }
            catch 
            { 
                return key; 
            }
        }

        #region Embedded Resources

        /// <summary>
        /// Retrieves Embedded Image Resource
        /// </summary>
        /// <param name="assembly">Assembly containing embedded resource.</param>
        /// <param name="resourceName">Embedded resource name.</param>
        /// <returns>Embedded image resource or null if Resource does not exist.</returns>
        public static Image GetEmbeddedImage(Assembly assembly, string resourceName)
        {
            Image img = null;
            Stream str = GetEmbeddedResource(assembly, resourceName);
            if (str != null)
            {
                img = Image.FromStream(str);
                str.Close();
            }

            return img;
        }

        public static Image GetEmbeddedImage(Assembly assembly, string resourceName, bool inherits)
        {
            Image img = null;
            Stream str = assembly.GetManifestResourceStream(resourceName);
            if (str == null && inherits == true)
            {
                AssemblyName[] refAssemblies = assembly.GetReferencedAssemblies();
                foreach (AssemblyName refAssemblyName in refAssemblies)
                {
                    Assembly refAssembly = AppDomain.CurrentDomain.Load(refAssemblyName);
                    str = refAssembly.GetManifestResourceStream(resourceName);
                    if (str != null) break;
                }
            }

            if (str != null)
            {
                img = Image.FromStream(str);
                str.Close();
            }

            return img;
        }

        /// <summary>
        /// Extracts embedded resource to temporary file.
        /// </summary>
        /// <param name="assembly">Assembly containing embedded resource.</param>
        /// <param name="resourceName">Name of embedded resource.</param>
        /// <returns>path of file or empty string if embedded resource does not exist.</returns>
        public static string GetEmbeddedFile(Assembly assembly, string resourceName)
        {
            string filePath = string.Empty;
            string embeddedFile = Path.GetTempPath() + resourceName;
            Stream stream = GetEmbeddedResource(assembly, resourceName);

            if (stream != null)
            {
                FileStream embeddedStream = File.Create(embeddedFile);
                BinaryWriter writer = new BinaryWriter(embeddedStream);
                BinaryReader reader = new BinaryReader(stream);
                byte[] readBytes = reader.ReadBytes(Convert.ToInt32(reader.BaseStream.Length));
                writer.Write(readBytes);
                reader.Close();
                writer.Close();
                if (File.Exists(embeddedFile))
                {
                    filePath = embeddedFile;
                }
            }

            return filePath;
        }

        public static Stream GetEmbeddedResource(Assembly assembly, string resourceName)
        {
            Assembly infoAssembly = assembly;
            string assemblyName = infoAssembly.GetName().Name.ToString();
            Stream stream = null;
            stream = infoAssembly.GetManifestResourceStream(string.Format("{0}.Resources.{1}", assemblyName, resourceName));
            return stream;
        }
        #endregion
    }
}
