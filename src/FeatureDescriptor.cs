/*
 * Describes one licensable feature and defines equality by licence-manager name alone. A
 * descriptor built separately therefore matches one held elsewhere, and hashing agrees with that.
 * Only the Licensed flag can change after construction.
 */
using System;

namespace Agilent.B1500.License.ServiceInterface
{
    /// <summary>
    /// A licensable feature: its licence-manager name, model and description, and whether it is
    /// licensed.
    /// </summary>
    public interface IFeatureDescriptor
    {
        string Name { get; }
        string Model { get; }
        string Description { get; }
        bool Licensed { get; set; }
    }


    /// <summary>
    /// Descriptors are equal when their names are, so one made apart finds a claimed feature.
    /// </summary>
    public class FeatureDescriptor : IFeatureDescriptor, ICloneable
    {
        /// <summary>
        /// Model and description become empty strings, so only the name counts for equality.
        /// </summary>
        public FeatureDescriptor(string name)
            : this(name, string.Empty, string.Empty)
        {
        }


        public FeatureDescriptor(string name, string model, string description)
        {
            // A null name is refused because Equals and GetHashCode both read it.
            if (name == null) { throw new ArgumentNullException(); }
            this.name = name;
            this.model = model;
            this.description = description;
        }


        public string Name
        {
            get { return name; }
        }


        public string Model
        {
            get { return model; }
        }


        public string Description
        {
            get { return description; }
        }


        public bool Licensed
        {
            get { return licensed; }
            set { licensed = value; }
        }


        /// <summary>
        /// The copy is shallow, but every field is an immutable string or a bool, so later changes
        /// to Licensed on one copy leave the other unchanged.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }


        /// <summary>
        /// Any IFeatureDescriptor with the same Name is equal, whatever its model, description or
        /// Licensed; "B1540A002" licensed equals "B1540A002" unlicensed.
        /// </summary>
        public override bool Equals(object obj)
        {
            IFeatureDescriptor other = obj as IFeatureDescriptor;
            return other != null && other.Name == name;
        }


        public override int GetHashCode()
        {
            return name.GetHashCode();
        }


        private readonly string name;
        private readonly string model;
        private readonly string description;
        private bool licensed;
    }
}
