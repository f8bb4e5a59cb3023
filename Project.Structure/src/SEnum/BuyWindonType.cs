/*
 * Purchase window kinds; values start at 1 and LimitTime onward continue 5 to 8.
 */
namespace Project.Structure.SEnum
{
    public enum BuyWindonType
    {
        CloudShare = 1,
        Buy = 2,
        AiPointsNo = 3,
        Expired = 4,
        LimitTime,
        PointPurchase,
        ExportLimit720P,
        PurchaseExpireWindon,
    }
}
