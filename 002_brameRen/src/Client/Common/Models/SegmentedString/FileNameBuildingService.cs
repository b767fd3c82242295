using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Caliburn.Micro;
using brameRen.Common.Capturing;

namespace brameRen.Client.Common.Models.SegmentedString
{
    /// <summary>
    /// One piece of a file name template; Content is the text shown (an example for bindable segments).
    /// </summary>
    public abstract class Segment : PropertyChangedBase
    {
        private string _content;

        public string Content
        {
            get => _content;
            set => Set(ref _content, value);
        }
    }

    public class FreeTextSegment : Segment
    {
    }

    /// <summary>
    /// A value of the capture, named by DisplayName (e.g. [CAP NUM]).
    /// </summary>
    public class BindableSegment : Segment
    {
        public BindableSegment(string displayName, string example, Func<ICaptureImageProperties, string> value)
        {
            DisplayName = displayName;
            Content = example;
            Value = value;
        }

        public string DisplayName { get; }

        public Func<ICaptureImageProperties, string> Value { get; }

        public BindableSegment Copy() => new BindableSegment(DisplayName, Content, Value);
    }

    /// <summary>
    /// Builds a name for T from a template.
    /// </summary>
    public interface IFileNameBuildingService<in T>
    {
        string GetBuildingListAsString(T source);
    }

    /// <summary>
    /// A file name template: free text and capture values in order.
    /// </summary>
    public class FileNameBuildingService : PropertyChangedBase, IFileNameBuildingService<ICaptureImageProperties>
    {
        private static readonly BindableSegment[] AllSegments =
        {
            new BindableSegment("[CAP NUM]", "XXXXXX", p => p.CaptureNumber.ToString("D6", CultureInfo.InvariantCulture)),
            new BindableSegment("[CAM DATE]", "YYYYMMDD", p => p.CameraTime.ToString("yyyyMMdd", CultureInfo.InvariantCulture)),
            new BindableSegment("[CAM TIME]", "HHMMSS", p => p.CameraTime.ToString("HHmmss", CultureInfo.InvariantCulture)),
            new BindableSegment("[GPS ID]", "GPSID", p => p.GpsId.ToString(CultureInfo.InvariantCulture)),
            new BindableSegment("[SERIAL]", "SERIAL", p => p.CameraSerial),
            new BindableSegment("[LINE]", "LINE", p => p.LineNumber != uint.MaxValue ? p.LineNumber.ToString(CultureInfo.InvariantCulture) : "XXXX"),
            new BindableSegment("[LINE NUM]", "NUM", p => p.NumberInLine != uint.MaxValue ? p.NumberInLine.ToString(CultureInfo.InvariantCulture) : "XXXX")
        };

        public FileNameBuildingService(Func<BindableSegment, bool> filter)
        {
            AvailableSegments = AllSegments.Where(filter ?? (s => true)).ToList();
            // Added, removed and edited segments change the example, so the template's preference is written again.
            Segments.CollectionChanged += (s, e) =>
            {
                foreach (var segment in e.NewItems?.Cast<Segment>() ?? Enumerable.Empty<Segment>()) segment.PropertyChanged += (o, a) => NotifyOfPropertyChange(nameof(ExampleFileName));
                NotifyOfPropertyChange(nameof(ExampleFileName));
            };
        }

        /// <summary>
        /// The capture values this template may use.
        /// </summary>
        public IReadOnlyList<BindableSegment> AvailableSegments { get; }

        public BindableCollection<Segment> Segments { get; } = new BindableCollection<Segment>();

        public string ExampleFileNameExtension { get; set; }

        public string ExampleFileName => string.Concat(Segments.Select(s => s.Content)) + ExampleFileNameExtension;

        public string GetBuildingListAsString(ICaptureImageProperties source) =>
            string.Concat(Segments.Select(s => s is BindableSegment b ? (source == null ? b.Content : b.Value(source)) : s.Content));
    }

    /// <summary>
    /// The template as XML: SegmentCollection of FreeTextSegment and BindableSegment elements, each with
    /// Content (and DisplayName for bindable ones).
    /// </summary>
    public static class FileNameBuilderSerializer
    {
        public static string Serialize(FileNameBuildingService service)
        {
            if (service == null) return null;
            var root = new XElement("SegmentCollection", service.Segments.Select(s => s is BindableSegment b
                ? new XElement("BindableSegment", new XElement("Content", b.Content), new XElement("DisplayName", b.DisplayName))
                : new XElement("FreeTextSegment", new XElement("Content", s.Content))));
            return root.ToString(SaveOptions.DisableFormatting);
        }

        // Bindable segments the service does not offer are dropped; text that is no template leaves it empty.
        public static void Deserialize(string xml, FileNameBuildingService service)
        {
            service.Segments.Clear();
            if (string.IsNullOrEmpty(xml)) return;
            XElement root;
            try { root = XDocument.Parse(xml).Root; }
            catch (XmlException) { return; }
            foreach (var element in root.Elements())
            {
                var content = (string)element.Element("Content") ?? "";
                if (element.Name == "FreeTextSegment")
                {
                    service.Segments.Add(new FreeTextSegment { Content = content });
                    continue;
                }
                var name = (string)element.Element("DisplayName");
                var segment = service.AvailableSegments.FirstOrDefault(s => s.DisplayName == name)?.Copy();
                if (segment != null) service.Segments.Add(segment);
            }
        }
    }
}
