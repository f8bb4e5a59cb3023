using System.Runtime.Serialization;
using Project.Structure;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// 视频画面动效：比如屏幕缩放动效，鼠标移动动效，鼠标移动光效
    /// </summary>
    [DataContract]
    public class MotionConfig
    {
        /// <summary>
        /// 视频画面动效：比如屏幕缩放动效，鼠标移动动效，鼠标移动光效
        /// </summary>
        [DataMember(Name = "mouseAnimationStyle")]
        public int mouseAnimationStyle { get; set; } = 2;

        /// <summary>
        /// 如果 isMouseMoveSpringEnable = true，则动画基于弹性物理模型，spring 中的 stiffness 值影响运动速度。
        /// </summary>
        [DataMember(Name = "mouseMovementSpring")]
        public Spring mouseMovementSpring { get; set; } = new Spring() { stiffness = 470, damping = 70, mass = 3 };

        /// <summary>
        /// 屏幕动画动效类型： none：没有动画    best-effort：我有IconBunch预测器就按照IconBunch预测器传来的矩形框，
        /// 然后去查找最合适的的矩形框想 Linear：线性     typical：根据屏幕变化的点，然后形成随机的兴趣片段，然后寻找矩形框 
        /// </summary>
        [DataMember(Name = "screenAnimationStyle")]
        public int screenAnimationStyle { get; set; } = 1;

        /// <summary>
        /// 如果 isMouseMoveSpringEnable = true，则动画基于弹性物理模型，spring 中的 stiffness 值影响运动速度
        /// </summary>
        [DataMember(Name = "screenMovementSpring")]
        public Spring screenMovementSpring { get; set; } = new Spring() { stiffness = 170, damping = 50, mass = 3 };

        /// <summary>
        /// 跟随鼠标移动效果，即：屏幕放大的时候，觉得得跟随鼠标移动，并且在放大的范围中间 
        /// </summary>
        [DataMember(Name = "isMouseMoveSpringEnable")]
        public bool isMouseMoveSpringEnable { get; set; } = true;

        /// <summary>
        /// 视频画面模糊效果：比如鼠标模糊效果，屏幕移动时候的屏幕效果
        /// </summary>
        [DataMember(Name = "blur")]
        public MotionBlurV2 blur { get; set; } = new MotionBlurV2();
    }

    /// <summary>
    /// 这是一个类定义，用于描述一个弹性（弹簧）效果的物理参数。
    /// 这种弹簧效果通常用于动画或交互式 UI 中，模拟真实世界的弹性反弹现象。通过调整 stiffness、damping 和 mass，开发者可以控制动画的弹性行为。
    /// </summary>
    [DataContract]
    public class Spring
    {
        /// <summary>
        /// Stiffness (弹簧刚度)
        /// 定义：弹簧系统的硬度，数值越大，弹簧越硬，反弹速度越快。
        /// 含义：
        /// 值较大（如 500）：弹簧非常硬，动画会非常快速且紧凑。
        /// 值较小（如 100）：弹簧较软，动画会更缓慢且有明显的弹性延伸。
        /// 应用场景：通常用于调整弹簧的反弹速度和弹性程度。
        /// </summary>
        [DataMember(Name = "stiffness")]
        public double stiffness { get; set; }

        /// <summary>
        /// Damping (阻尼)
        /// 定义：阻止弹簧无限振动的力，控制弹簧的减速程度。
        /// 含义：
        /// 值较大（如 70）：弹簧振动会迅速衰减，动画平稳结束。
        /// 值较小（如 10 或 20）：动画可能会震动持续更久，甚至出现明显的回弹。
        /// 应用场景：常用于控制物体停止时的平稳性。
        /// </summary>
        [DataMember(Name = "damping")]
        public double damping { get; set; }

        /// <summary>
        /// Mass (质量)
        /// 定义：影响物体惯性的一个物理量，质量越大，动画越慢。
        /// 含义：
        /// 值较大（如 3）：物体需要更多的力才能加速或减速。
        /// 值较小（如 1）：动画更迅速且响应更快。
        /// 应用场景：调整物体的惯性行为。
        /// </summary>
        [DataMember(Name = "mass")]
        public double mass { get; set; }
    }

    /// <summary>
    /// 视频画面模糊效果
    /// </summary>
    [DataContract]
    public class MotionBlurV2
    {
        /// <summary>
        /// 鼠标移动模糊
        /// </summary>
        [DataMember(Name = "cursorMoveBlur")]
        public double cursorMoveBlur { get; set; } = 0.5;

        /// <summary>
        /// 屏幕缩放模糊
        /// </summary>
        [DataMember(Name = "screenZoomBlur")]
        public double screenZoomBlur { get; set; } = 0.5;

        /// <summary>
        /// 模糊效果是否开启
        /// </summary>
        [DataMember(Name = "isEnable")]
        public bool isEnable { get; set; } = true;

        /// <summary>
        /// 屏幕移动模糊
        /// </summary>
        [DataMember(Name = "screenMoveBlur")]
        public double screenMoveBlur { get; set; } = 0.5;
    }
}
