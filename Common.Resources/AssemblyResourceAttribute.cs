using System;

namespace Common.Resources
{
    /// <summary>
    /// Defines the external resource file and its associated class to be embedded into assembly resources
    /// </summary>
    public class AssemblyResourceAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyResourceAttribute"/> class
        /// </summary>
        /// <param name="resourceName">The name of the file that contains the resource associated with the assembly.</param>
        public AssemblyResourceAttribute(string resourceName)
        {
            // Whitespace-only names are rejected too, since they would produce a resource manager
            // base name with an empty last segment.
            if (string.IsNullOrWhiteSpace(resourceName))
                throw new ArgumentNullException("resourceName");

            // Only the last segment of the base name is stored; the declaring assembly's module
            // name is prefixed when the resources are appended.
            ResourceName = resourceName;
        }

        /// <summary>
        /// Gets the name of the file that contains the resource associated with the assembly.
        /// </summary>
        public string ResourceName { get; private set; }
    }
}
