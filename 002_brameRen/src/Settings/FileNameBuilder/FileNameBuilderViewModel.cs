using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common.Models.SegmentedString;
using brameRen.Common.Capturing;
using LogoFX.Client.Mvvm.Commanding;

namespace brameRen.Settings.FileNameBuilder
{
    /// <summary>
    /// Edits a file-name template: capture values and free text in order, with an example name.
    /// </summary>
    public class FileNameBuilderViewModel : Screen
    {
        private readonly FileNameBuildingService _service;

        public FileNameBuilderViewModel(IFileNameBuildingService<ICaptureImageProperties> service)
        {
            _service = service as FileNameBuildingService ?? new FileNameBuildingService(null);
            // The example follows added, removed and edited segments.
            _service.Segments.CollectionChanged += (s, e) =>
            {
                foreach (var segment in e.NewItems?.Cast<Segment>() ?? Enumerable.Empty<Segment>()) segment.PropertyChanged += OnSegmentChanged;
                NotifyOfPropertyChange(nameof(ExampleFileName));
            };
            foreach (var segment in _service.Segments) segment.PropertyChanged += OnSegmentChanged;
            AddSegmentCommand = ActionCommand<BindableSegment>.Do(s => { if (s != null) _service.Segments.Add(s.Copy()); });
            AddTextCommand = ActionCommand.Do(() => _service.Segments.Add(new FreeTextSegment { Content = "" }));
            RemoveSegmentCommand = ActionCommand<Segment>.Do(s => _service.Segments.Remove(s));
        }

        public IEnumerable<BindableSegment> AvailableSegments => _service.AvailableSegments;

        public BindableCollection<Segment> Segments => _service.Segments;

        public string ExampleFileName => _service.ExampleFileName;

        public ICommand AddSegmentCommand { get; }

        public ICommand AddTextCommand { get; }

        public ICommand RemoveSegmentCommand { get; }

        private void OnSegmentChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => NotifyOfPropertyChange(nameof(ExampleFileName));
    }
}
