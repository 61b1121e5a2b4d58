/*
 * Holds descriptors in the order they were added. Callers that have only the interface can read
 * them by position, while Add stays on the concrete class.
 */
using System.Collections.Generic;

namespace Agilent.B1500.License.ServiceInterface
{
    public interface IFeatureDescriptorSet
    {
        int Count { get; }
        IFeatureDescriptor this[int index] { get; }
    }


    public class FeatureDescriptorSet : IFeatureDescriptorSet
    {
        /// <summary>
        /// Nothing stops duplicates or null, so Count counts every call.
        /// </summary>
        public void Add(FeatureDescriptor descriptor)
        {
            descriptors.Add(descriptor);
        }


        public int Count
        {
            get { return descriptors.Count; }
        }


        public IFeatureDescriptor this[int index]
        {
            // An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the list.
            get { return descriptors[index]; }
        }


        private readonly List<FeatureDescriptor> descriptors = new List<FeatureDescriptor>();
    }
}
