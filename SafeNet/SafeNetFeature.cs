/*
 * Holds one license feature of a dongle as read by DataContractSerializer from an XML element
 * named feature with no namespace. Each property is mapped, in order, to a lower-case element name
 * such as haspid or logincount. Setters are internal, so values come only from deserialization or
 * from code in this assembly.
 */
using System;
using System.Runtime.Serialization;

namespace SafeNet
{
    [DataContract(Namespace = "", Name = "feature")]
    public class SafeNetFeature
    {
        [DataMember(Order = 1, Name = "haspid", IsRequired = true)]
        public string Id { get; internal set; }

        [DataMember(Order = 2, Name = "productid", IsRequired = true)]
        public string ProductId { get; internal set; }

        [DataMember(Order = 3, Name = "productname", IsRequired = true)]
        public string ProductName { get; internal set; }

        [DataMember(Order = 4, Name = "featureid", IsRequired = true)]
        public string FeatureId { get; internal set; }

        [DataMember(Order = 5, Name = "featurename", IsRequired = true)]
        public string FeatureName { get; internal set; }

        [DataMember(Order = 6, Name = "countingtext", IsRequired = true)]
        public string CountingType { get; internal set; }

        [DataMember(Order = 7, Name = "logincount", IsRequired = true)]
        public int LoginCount { get; internal set; }

        [DataMember(Order = 8, Name = "loginlimit", IsRequired = true)]
        public int LoginLimit { get; internal set; }

        internal SafeNetFeature()
        {
            //Default constructor needed for DataMember serialization
        }

        /// <summary>
        /// Only FeatureId is set here, so every other property stays null or zero. A null id throws
        /// ArgumentException, but an empty string is accepted.
        /// </summary>
        public SafeNetFeature(string featureId)
        {
            if (featureId == null)
            {
                throw new ArgumentException("Illegal argument!!! can't be null.");
            }
            FeatureId = featureId;
        }
    }
}
