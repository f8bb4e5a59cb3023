/*
 * Plays a sprite-strip animation from a MouseEffectModel inside an Image. Assigning MouseEffect
 * shows its preview image and builds a repeating Storyboard that steps the control's Margin left
 * one frame at a time. If the control has no height yet, that build waits until it does. Setting
 * Show to true makes the control visible and begins the storyboard; setting it to false hides the
 * control and stops the storyboard.
 */
using Project.Structure.SModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Utilities.Extensions;

namespace Resource.Controls;

public class PPTImageControl : Image
{
    public static readonly DependencyProperty ShowProperty = DependencyProperty.Register("Show", typeof(bool), typeof(PPTImageControl), new PropertyMetadata(false, OnShowChanged));

    public bool Show
    {
        get { return (bool)GetValue(ShowProperty); }
        set { SetValue(ShowProperty, value); }
    }

    static void OnShowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        d.UpdateDependencyProperty<PPTImageControl, bool>(e, (s, newvalue) =>
        {
            s.ChangeAnimation(newvalue);
        });
    }

    void ChangeAnimation(bool show)
    {
        if (this._storyboard != null)
        {
            if (show)
            {
                this.Visibility = Visibility.Visible;
                this._storyboard.Begin();
            }
            else
            {
                this.Visibility = Visibility.Hidden;
                this._storyboard.Stop();
            }
        }
        else
            Show = false;
    }
    public static readonly DependencyProperty MouseEffectProperty = DependencyProperty.Register("MouseEffect", typeof(MouseEffectModel), typeof(PPTImageControl), new FrameworkPropertyMetadata(OnMouseEffectChanged));

    public MouseEffectModel MouseEffect
    {
        get { return (MouseEffectModel)GetValue(MouseEffectProperty); }
        set { SetValue(MouseEffectProperty, value); }
    }

    static void OnMouseEffectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        d.UpdateDependencyProperty<PPTImageControl, MouseEffectModel>(e, (s, newvalue) =>
        {
            s.CreateAnimation();
        });
    }


    Storyboard _storyboard = null;
    void CreateAnimation()
    {
        if (this.MouseEffect.image_preview == null)
            return;
        this.Source = MouseEffect.image_preview;
        // Frame offsets are multiples of ActualHeight, so the storyboard cannot be built until the
        // control has been measured; otherwise construction waits for the first SizeChanged.
        if (this.ActualHeight > 0)
        {
            MakeAnimation();
        }
        else
        {
            this.SizeChanged += PPTImageControl_SizeChanged;
        }
    }

    private void MakeAnimation()
    {
        //存储动画
        _storyboard = new Storyboard();
        _storyboard.FillBehavior = FillBehavior.HoldEnd;
        _storyboard.RepeatBehavior = RepeatBehavior.Forever;
        ThicknessAnimationUsingKeyFrames animation = new ThicknessAnimationUsingKeyFrames();

        int unit = 0;
        if (MouseEffect.image_preview != null)
            unit = MouseEffect.image_preview.PixelWidth / MouseEffect.image_preview.PixelHeight;

        for (int i = 0; i < unit; i++)
        {
            animation.KeyFrames.Add(new DiscreteThicknessKeyFrame()
            {
                Value = new Thickness(-this.ActualHeight * i, 0, 0, 0),
                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * (double)MouseEffect.TimeInterval / (double)MouseEffect.FrameCount))
            });
        }
        //最后一帧留500毫秒的空白
        animation.KeyFrames.Add(new DiscreteThicknessKeyFrame()
        {
            Value = new Thickness(0, 0, 0, 0),
            KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(MouseEffect.TimeInterval + 500))
        });
        Storyboard.SetTarget(animation, this);
        Storyboard.SetTargetProperty(animation, new PropertyPath(PPTImageControl.MarginProperty));
        _storyboard.Children.Add(animation);
    }

    private void PPTImageControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (e.NewSize != Size.Empty)
        {
            // Unsubscribing first keeps the storyboard from being rebuilt on every later resize.
            this.SizeChanged -= PPTImageControl_SizeChanged;
            MakeAnimation();
        }
    }

}
