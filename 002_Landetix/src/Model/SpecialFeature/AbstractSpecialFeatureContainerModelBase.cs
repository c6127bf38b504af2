/*
 * Base for special-feature containers; it holds the feature list given at construction and stores
 * the reference as passed.
 */
using System;
using System.Collections.Generic;

namespace Landetix.Model.SpecialFeature
{
    /// <summary>
    /// A common base class implementation of ISpecialFeatureContainer.
    /// </summary>
    public abstract class AbstractSpecialFeatureContainerModelBase : ISpecialFeatureContainer
    {
        protected AbstractSpecialFeatureContainerModelBase(IList<ISpecialFeature> specialFeatures)
        {
            // A null list throws ArgumentNullException, while an empty list is accepted.
            if (specialFeatures == null)
            {
                throw new ArgumentNullException("specialFeatures");
            }
            SpecialFeatures = specialFeatures;
        }

        public IList<ISpecialFeature> SpecialFeatures                        
        {                        
        	get;        
        	private set;        
        }        
    }
}
