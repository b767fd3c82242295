/*
 * Declares two kinds of camera group model. Permanent groups have a Guid and serialize to XML
 * through IXmlSerializable, and their items expose GroupId and CanBeGrouped as PropertyProxy
 * values. Transient groups have items that carry a selection flag, and the group can sync settings
 * from one camera.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using brameRen.Common.Utils;

namespace brameRen.Common.Capturing
{
    public interface IPermanentCameraGroupItemModel : ICameraGroupItemModel, INotifyPropertyChanged
    {
        PropertyProxy<Guid> GroupId { get; }
        PropertyProxy<bool> CanBeGrouped { get; }
    }

    public interface IPermanentCameraGroupModel : ICameraGroupModel<IPermanentCameraGroupItemModel>, INotifyPropertyChanged, IXmlSerializable 
    {
        Guid GroupId { get; }
    }

    public interface ITransientCameraGroupItemModel : ICameraGroupItemModel, INotifyPropertyChanged
    {
        bool IsSelected { get; set; }
    }

    public interface ITransientCameraGroupModel : ICameraGroupModel<ITransientCameraGroupItemModel>, INotifyPropertyChanged 
    {
        void SyncSettingsWith(ICameraPropertyProvider camera);
    }
}
