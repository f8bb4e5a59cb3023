/*
 * EffectColorModel is a colour choice with a preview brush, an id and a group name.
 * EffectColorChooseModel binds its OpenColorCommand to raise OpenColorSelect, which starts with an
 * empty handler so that raising it with no subscribers does nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Project.Structure.SModel;

public class EffectColorModel : ModelBase
{
    public ICommand OpenColorCommand { get; set; }
    public System.Windows.Media.Brush PreviewBrush { get; set; }
    public int ID { get; set; }
    public string GroupName { get; set; }
}

public class EffectColorChooseModel : EffectColorModel
{
    public event Action OpenColorSelect = () => { };

    public EffectColorChooseModel()
    {
        OpenColorCommand = new RelayCommand(OnOpenColorSelect);
    }

    private void OnOpenColorSelect()
    {
        OpenColorSelect?.Invoke();
    }
}
