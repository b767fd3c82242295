using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using Caliburn.Micro;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;

namespace brameRen.Settings.CameraCoupling.ViewModels
{
    /// <summary>
    /// A connected camera as a member of a group.
    /// </summary>
    public class CameraGroupItemModel : PropertyChangedBase, IPermanentCameraGroupItemModel
    {
        public CameraGroupItemModel(ICameraPropertyProvider camera)
        {
            Camera = camera;
            Name = PropertyProxy.Create(camera, c => c.CameraName);
            GroupId = PropertyProxy.Create(camera, c => c.GroupId);
            CanBeGrouped = PropertyProxy.Create(camera, c => c.CanBeGrouped);
        }

        public PropertyProxy<string> Name { get; }
        public ICameraPropertyProvider Camera { get; }
        public PropertyProxy<Guid> GroupId { get; }
        public PropertyProxy<bool> CanBeGrouped { get; }
    }

    /// <summary>
    /// A named group of cameras. Members are kept by serial, so a camera offline now rejoins its
    /// group when it connects; Cameras holds the members connected now.
    /// </summary>
    public class CameraGroup : PropertyChangedBase, IPermanentCameraGroupModel
    {
        private readonly ObservableCollection<IPermanentCameraGroupItemModel> _cameras = new ObservableCollection<IPermanentCameraGroupItemModel>();
        private string _name;

        public CameraGroup() : this(null, Guid.NewGuid())
        {
        }

        public CameraGroup(string name, Guid id)
        {
            _name = name;
            GroupId = id;
            Cameras = new ReadOnlyObservableCollection<IPermanentCameraGroupItemModel>(_cameras);
        }

        public Guid GroupId { get; private set; }

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public ReadOnlyObservableCollection<IPermanentCameraGroupItemModel> Cameras { get; }

        public HashSet<string> Serials { get; } = new HashSet<string>();

        public void AddCamera(ICameraPropertyProvider camera)
        {
            Serials.Add(camera.CameraSerial);
            if (_cameras.All(i => i.Camera != camera)) _cameras.Add(new CameraGroupItemModel(camera));
            camera.GroupId = GroupId;
        }

        public bool RemoveCamera(ICameraPropertyProvider camera)
        {
            var removed = Serials.Remove(camera.CameraSerial);
            Leave(camera);
            if (camera.GroupId == GroupId) camera.GroupId = Guid.Empty;
            return removed;
        }

        // The camera went offline: it stays a member.
        internal void Leave(ICameraPropertyProvider camera)
        {
            var item = _cameras.FirstOrDefault(i => i.Camera == camera);
            if (item != null) _cameras.Remove(item);
        }

        public XmlSchema GetSchema() => null;

        public void ReadXml(XmlReader reader)
        {
            Name = reader.GetAttribute("Name");
            GroupId = Guid.Parse(reader.GetAttribute("Id"));
            var empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty) return;
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                Serials.Add(reader.GetAttribute("Serial"));
                reader.Skip();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("Name", Name);
            writer.WriteAttributeString("Id", GroupId.ToString());
            foreach (var serial in Serials.OrderBy(s => s))
            {
                writer.WriteStartElement("Camera");
                writer.WriteAttributeString("Serial", serial);
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// The camera groups of the system. Any change raises PropertyChanged, which the preference
    /// proxy holding this service takes as a cue to store it again.
    /// </summary>
    public class CameraCouplingService : PropertyChangedBase, ICameraCouplingService
    {
        private readonly Action<IPermanentCameraGroupItemModel> _attemptAction;
        private readonly ObservableCollection<IPermanentCameraGroupModel> _groups = new ObservableCollection<IPermanentCameraGroupModel>();

        /// <summary>
        /// attemptAction is told of a camera that may not be grouped; alertAction of an error text.
        /// </summary>
        public CameraCouplingService(Action<IPermanentCameraGroupItemModel> attemptAction, Action<string> alertAction, int groups)
        {
            _attemptAction = attemptAction;
            AlertAction = alertAction;
            Groups = new ReadOnlyObservableCollection<IPermanentCameraGroupModel>(_groups);
            for (var i = 1; i <= groups; i++) AddGroup($"GROUP {i}", Guid.NewGuid());
        }

        public Action<string> AlertAction { get; }

        public ReadOnlyObservableCollection<IPermanentCameraGroupModel> Groups { get; }

        /// <summary>
        /// The connected cameras the groups are matched against.
        /// </summary>
        public BindableCollection<ICameraPropertyProvider> Cameras { get; } = new BindableCollection<ICameraPropertyProvider>();

        public void AddGroup(string name, Guid id) => AddGroup(new CameraGroup(name, id));

        internal void AddGroup(CameraGroup group)
        {
            _groups.Add(group);
            NotifyOfPropertyChange(nameof(Groups));
        }

        public void RemoveGroup(IPermanentCameraGroupModel group)
        {
            foreach (var camera in Cameras.Where(c => c.GroupId == group.GroupId)) group.RemoveCamera(camera);
            if (_groups.Remove(group)) NotifyOfPropertyChange(nameof(Groups));
        }

        public int IndexOfGroup(Guid id) => id == Guid.Empty ? -1 : _groups.IndexOf(_groups.FirstOrDefault(g => g.GroupId == id));

        /// <summary>
        /// Puts the camera into the group, or out of every group when group is null. A camera that
        /// may not be grouped stays out and attemptAction is told.
        /// </summary>
        public void SetGroup(ICameraPropertyProvider camera, IPermanentCameraGroupModel group)
        {
            if (group != null && !camera.CanBeGrouped)
            {
                _attemptAction?.Invoke(new CameraGroupItemModel(camera));
                return;
            }
            foreach (var other in _groups.Where(g => g != group)) other.RemoveCamera(camera);
            group?.AddCamera(camera);
            NotifyOfPropertyChange(nameof(Groups));
        }

        /// <summary>
        /// Follows the camera list: a connecting camera joins the group that lists its serial.
        /// </summary>
        public void ObserveCameraCollection(IEnumerable<IXCamera> cameras)
        {
            Sync(cameras);
            if (cameras is INotifyCollectionChanged notifier) notifier.CollectionChanged += (s, e) => Sync(cameras);
        }

        private void Sync(IEnumerable<IXCamera> cameras)
        {
            var now = cameras.Cast<ICameraPropertyProvider>().ToList();
            foreach (var gone in Cameras.Except(now).ToList())
            {
                Cameras.Remove(gone);
                foreach (var group in _groups.OfType<CameraGroup>()) group.Leave(gone);
            }
            foreach (var camera in now.Except(Cameras).ToList())
            {
                Cameras.Add(camera);
                var group = _groups.OfType<CameraGroup>().FirstOrDefault(g => g.Serials.Contains(camera.CameraSerial));
                if (group == null) continue;
                if (camera.CanBeGrouped) group.AddCamera(camera);
                else _attemptAction?.Invoke(new CameraGroupItemModel(camera));
            }
        }
    }

    /// <summary>
    /// The groups as XML: CameraGroupCollection of CameraGroup elements (Name, Id, Camera Serial).
    /// </summary>
    public static class CameraMatrixSerializer
    {
        public static string Serialize(ICameraCouplingService service)
        {
            var text = new System.IO.StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("CameraGroupCollection");
                foreach (var group in service?.Groups ?? Enumerable.Empty<IPermanentCameraGroupModel>())
                {
                    writer.WriteStartElement("CameraGroup");
                    group.WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            return text.ToString();
        }

        /// <summary>
        /// Adds the stored groups to the service; text that can't be read leaves it as it is and
        /// raises the service's alert.
        /// </summary>
        public static void Deserialize(string xml, CameraCouplingService service)
        {
            var groups = new List<CameraGroup>();
            try
            {
                using (var reader = XmlReader.Create(new System.IO.StringReader(xml ?? "")))
                {
                    reader.MoveToContent();
                    if (reader.IsEmptyElement) return;
                    reader.ReadStartElement("CameraGroupCollection");
                    while (reader.MoveToContent() == XmlNodeType.Element)
                    {
                        var group = new CameraGroup();
                        group.ReadXml(reader);
                        groups.Add(group);
                    }
                }
            }
            catch (Exception e) when (e is XmlException || e is FormatException || e is ArgumentNullException)
            {
                service.AlertAction?.Invoke($"Camera groups could not be read: {e.Message}");
                return;
            }
            groups.ForEach(service.AddGroup);
        }
    }
}
