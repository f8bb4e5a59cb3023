namespace Resource.Utilities;

/// <summary>
/// Member names are the interface language codes. tc is Traditional Chinese and kr is Korean, which
/// differ from the standard two-letter codes.
/// </summary>
public enum LanguageType
{
    /// <summary>
    /// 英语
    /// </summary>
    en,

    /// <summary>
    /// 法语
    /// </summary>
    fr,

    /// <summary>
    /// 德语
    /// </summary>
    de,

    /// <summary>
    /// 西班牙
    /// </summary>
    es,

    /// <summary>
    /// 阿拉伯语
    /// </summary>
    ar,

    /// <summary>
    /// 中文（简体）
    /// </summary>
    zh,

    /// <summary>
    /// 日语
    /// </summary>
    ja,

    /// <summary>
    /// 义大利语
    /// </summary>
    it,

    /// <summary>
    /// 葡萄牙语
    /// </summary>
    pt,

    /// <summary>
    /// 中文（繁体）
    /// </summary>
    tc,
    /// <summary>
    /// 한글
    /// </summary>
    kr
}

public enum SkinType//皮肤
{
    White = 0,//白色皮肤（草绿色）
    WhiteWin11 = 1,//白色皮肤（灰色 - Win11）
    Skin = White,
    Win11 = WhiteWin11
}

/// <summary>
/// The numeric values are not contiguous: 15 and 34 to 39 are unused, so existing numbers must not
/// be renumbered.
/// </summary>
public enum SwidType//不同弹窗的类型
{
    Main = 1,//进入部分
    EditMain = 2,//编辑部分
    Export = 3,//导出
    Expired = 10,//订阅过期
    Watermark = 11,//去除水印
    Questionnaire = 12,//问卷调查
    VIPEntrance = 13,//vip入口弹窗
    FreeCouponID = 14,
    Share = 16,
    Summer = 17,
    HeadPoint = 18,
    Point = 19,
    HeadCloud = 20,
    FcouSee2 = 21,
    Vip1TO2 = 22,
    AIPersion = 23,
    Subtitles = 24,
    SoundBeauty = 25,
    SmartCut = 26,
    AIAvatarPointNot = 27,
    SubtitlesPointNot = 28,
    SilencePointNot = 29,
    SoundBeautyPointNot = 30,
    ExportedShareSpaceNot = 31,
    ShareSpaceNot = 32,
    BlackFriday = 33,
    Retention_2606 = 40,  // 挽留营销2606弹窗
    Invite_2606 = 41,     // 分享营销2606弹窗
    Edit = EditMain,
    Cloud = 42,
    AIPoint = 43,
    VipCenter = 44,
    Vidhacker_Topup_Button = 45,
    Vidhacker2_Swid = 46,
    AllaZo = 47,
    BlackFridayInvitationBuyButtonInBuyWindow = 48,
    send_thanks_to_invite = 49
}
