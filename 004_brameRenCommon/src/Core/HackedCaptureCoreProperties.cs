/*
 * Matches a caller-chosen set of property descriptors against the properties a camera reports.
 * ForCamera walks the camera's property list once and compares each camera property by group and
 * name through SmartCompare. When a requested entry matches, it copies that property's id and
 * value type onto the entry. Entries that match nothing get ids counted down from uint.MaxValue,
 * skipping any id the camera reported or one already given out. Callers receive the entries
 * through the read-only IHackedCaptureCoreProperty interface, under the same keys as the request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Caliburn.Micro;
using P1.CaptureCore;

namespace brameRen.Common.Core
{
    /// <summary>
    /// Allows us to define our own list of properties currently configured in the frontend
    /// and resolve those in the CaptureCore library by their group and name.
    /// Properties that the camera does not report get unique unused ids.
    /// </summary>
    public static class HackedCaptureCoreProperties
    {
        /// <summary>
        /// The request keys become the keys of the result. Each descriptor's Groups and Names must
        /// be non-null, because the matching enumerates both, and a default descriptor struct has
        /// them null.
        /// </summary>
        public static IDictionary<int, IHackedCaptureCoreProperty> ForCamera(
            ICamera camera, IDictionary<int, HackedCaptureCorePropertyDescriptor> requestedProperties)
        {
            // Each request gets a fresh mutable entry, starting invalid with Id 0, which the loop
            // below fills in.
            Dictionary<int, HackedCaptureCoreProperty> pm = requestedProperties
                .ToDictionary(pair => pair.Key, pair => new HackedCaptureCoreProperty(pair.Value));

            var allPropertiesId = new List<uint>(200);
            using (IPropertyList propList = camera.GetPropertyList())
            {
                // First and Next walk the native list, and a null from Next ends the loop; the
                // using block releases the list afterwards.
                IProperty propRunner = propList.First();
                while (propRunner != null)
                {
                    // An entry matches when any of its groups and any of its names both compare
                    // equal under SmartCompare. Only the first matching entry in dictionary order
                    // is taken. With no match, FirstOrDefault yields a default pair whose Value is
                    // null.
                    HackedCaptureCoreProperty prop = pm.FirstOrDefault(p =>
                        p.Value.Descriptor.Groups.Any(group =>
                            SmartCompare(group, propRunner.Group) &&
                            p.Value.Descriptor.Names.Any(name =>
                                SmartCompare(name, propRunner.Name))))
                            .Value;

                    // One entry can match several camera properties; each later match overwrites
                    // Id and ValueType, so the last match in list order wins.
                    if (prop != null)
                    {
                        prop.Id = propRunner.Id;
                        prop.ValueType = propRunner.ValueType;
                        prop.IsValid = true;
                    }

                    // Every reported id is recorded, matched or not, so the fallback ids below
                    // never collide with an id the camera reported.
                    allPropertiesId.Add(propRunner.Id);

                    propRunner = propList.Next(propRunner);
                }
            }

            uint notFoundPropId = uint.MaxValue;
            // Apply (Caliburn.Micro) runs the lambda for each entry still unresolved. IsValid
            // stays false on these entries, so callers can tell that their Id is not a camera id.
            pm.Where(property => property.Value.IsValid == false)
                .Apply(property =>
                {
                    // Fallback ids skip any id already taken. Example: if the camera reports
                    // uint.MaxValue, the first unresolved entry gets MaxValue-1, and the
                    // post-decrement leaves MaxValue-2 as the next candidate.
                    while (allPropertiesId.Contains(notFoundPropId))
                    {
                        notFoundPropId = notFoundPropId - 1;
                    }

                    property.Value.Id = notFoundPropId;
                    allPropertiesId.Add(notFoundPropId--);
                });

            // A new dictionary holding the same entry objects, typed as the read-only interface.
            return pm.ToDictionary(pair => pair.Key, pair => pair.Value as IHackedCaptureCoreProperty);
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from builds compiled without the DEBUG
        /// symbol.
        /// </summary>
        [Conditional("DEBUG")]
        static void DumpCameraProperties(ICamera camera)
        {
            using (IPropertyList propList = camera.GetPropertyList())
            {
                IProperty prop = propList.First();

                while (prop != null)
                {
                    try
                    {
                        if (Enum.IsDefined(typeof(EnumIxdeVikCameraPropertyId), (EnumIxdeVikCameraPropertyId)prop.Id))
                        {
                            ((EnumIxdeVikCameraPropertyId)prop.Id).ToString();
                        }
                        else if (Enum.IsDefined(typeof(EnumCameraPropertyId), (EnumCameraPropertyId)prop.Id))
                        {
                            ((EnumCameraPropertyId)prop.Id).ToString();
                        }
                    }
                    catch (Exception)
                    {
                        // ignore
                    }

                    prop.IsDisabled();

                    if (!prop.IsDisabled())
                    {
                        prop.IsReadOnly();
                    }

                    prop = propList.Next(prop);
                }
            }
        }

        internal static string RemoveBracedText(string str)
        {
            // The lazy .*? removes each {...} segment separately, so "a{x}b{y}" becomes "ab"; a
            // "{" with no closing brace is left in place.
            Regex rgx = new Regex(@"\{.*?\}");
            return rgx.Replace(str, String.Empty);
        }

        /// <summary>
        /// Lower-cases both strings with the current culture, then drops braced text, so "Gain{1}"
        /// and "gain" compare equal. A null argument throws.
        /// </summary>
        internal static bool SmartCompare(string name1, string name2) => RemoveBracedText(name1.ToLower()).Equals(RemoveBracedText(name2.ToLower()));

        /// <summary>
        /// The groups and names under which a requested property may appear in the camera's list.
        /// The shorter constructors wrap a single string in a one-element array.
        /// </summary>
        public struct HackedCaptureCorePropertyDescriptor
        {
            public HackedCaptureCorePropertyDescriptor(string group, string name)
                : this(group, new[] { name })
            {
                // ignore
            }

            public HackedCaptureCorePropertyDescriptor(string group, IEnumerable<string> names)
                : this(new[] { group }, names)
            {
                // ignore
            }

            public HackedCaptureCorePropertyDescriptor(IEnumerable<string> groups, string name)
                : this(groups, new[] { name })
            {
                // ignore
            }

            public HackedCaptureCorePropertyDescriptor(
                IEnumerable<string> groups, IEnumerable<string> names)
            {
                Names = names;
                Groups = groups;
            }

            public IEnumerable<string> Names { get; }

            public IEnumerable<string> Groups { get; }
        }

        /// <summary>
        /// A read-only view of an entry returned by ForCamera. When IsValid is false, Id is a
        /// fallback id and ValueType is UNKNOWN.
        /// </summary>
        public interface IHackedCaptureCoreProperty
        {
            HackedCaptureCorePropertyDescriptor Descriptor { get; }

            bool IsValid { get; }

            /// <summary>
            /// The Capture Core property id field. This is essentially static and is part of the C1 API.
            /// </summary>
            uint Id { get; }

            EnumValueType ValueType { get; }
        }

        class HackedCaptureCoreProperty : IHackedCaptureCoreProperty
        {
            public HackedCaptureCoreProperty(HackedCaptureCorePropertyDescriptor descriptor)
            {
                Descriptor = descriptor;
                Id = 0;
                ValueType = EnumValueType.UNKNOWN;
                IsValid = false;
            }

            public HackedCaptureCorePropertyDescriptor Descriptor { get; }

            public bool IsValid { get; set; }

            public uint Id { get; set; }

            public EnumValueType ValueType { get; set; }

            public override string ToString()
            {
                // Names the entry after its first name; an empty Names sequence throws
                // NullReferenceException.
                return Descriptor.Names.FirstOrDefault() ?? throw new NullReferenceException("Property descriptor is NULL.");
            }
        }
    }
}
