using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using brameRen.Common.Capturing;

namespace brameRen.Settings.CameraCoupling.ViewModels
{
    /// <summary>
    /// The camera groups as a matrix: one row per connected camera, one check box per group.
    /// </summary>
    public class GroupMatrixViewModel : Screen
    {
        private readonly ICameraCouplingService _service;

        public GroupMatrixViewModel(ICameraCouplingService service)
        {
            _service = service;
            if (service is INotifyPropertyChanged notifier) notifier.PropertyChanged += (s, e) => Refresh();
            if (service is CameraCouplingService coupling) coupling.Cameras.CollectionChanged += (s, e) => Refresh();
        }

        public override string DisplayName => "CAMERA GROUPS";

        public IEnumerable<IPermanentCameraGroupModel> Groups => _service?.Groups ?? Enumerable.Empty<IPermanentCameraGroupModel>();

        public IEnumerable<Row> Rows => (_service as CameraCouplingService)?.Cameras.Select(c => new Row(this, c)).ToList() ?? new List<Row>();

        public class Row
        {
            public Row(GroupMatrixViewModel owner, ICameraPropertyProvider camera)
            {
                Camera = camera;
                Cells = owner.Groups.Select(g => new Cell(owner, camera, g)).ToList();
            }

            public ICameraPropertyProvider Camera { get; }
            public IList<Cell> Cells { get; }
        }

        public class Cell
        {
            private readonly GroupMatrixViewModel _owner;
            private readonly ICameraPropertyProvider _camera;
            private readonly IPermanentCameraGroupModel _group;

            public Cell(GroupMatrixViewModel owner, ICameraPropertyProvider camera, IPermanentCameraGroupModel group)
            {
                _owner = owner;
                _camera = camera;
                _group = group;
            }

            public bool IsChecked
            {
                get => _camera.GroupId == _group.GroupId;
                set
                {
                    (_owner._service as CameraCouplingService)?.SetGroup(_camera, value ? _group : null);
                    _owner.Refresh();
                }
            }
        }
    }
}
