// Stand-in for the game server's lobby agent, mall part: buying goods and lottery eggs, real-money
// orders, the member's deposit (VIP) and the reward for watching an ad.
using System;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

namespace Zenlebex.GameServer
{
    public partial class ServerLobbyAgent
    {
        /// <summary>
        /// Spends the price and gives the goods; an egg gives what is drawn from its Lottery rows.
        /// Refused when the points are short or the day's limit is reached. A real-money good only
        /// opens an order, which the store's answer (ReqUpdateBillingState) settles.
        /// </summary>
        protected override void OnRPCReqBuyItemMall(int itemMallID)
        {
            ItemMallAttributeData g;
            var loot = new List<LootInfoData>();
            if (!ItemMallAttributeData.TryGetItemMallAttribute((uint)itemMallID, out g))
            {
                SendRPCResBuyItemMall(false, loot.ToArray());
                return;
            }
            if (g.IsUsingRealCash())
            {
                var order = new BillingData
                {
                    TransID = (ulong)DateTime.Now.Ticks, OrderID = "", ProductID = g.ProductID, ItemMallID = g.ItemMallID,
                    CreateTime = DateTime.Now, MallPointAmount = g.ItemAmount, CurrencyType = "", PurchaseToken = "", VerifyData = "",
                };
                _record.Orders[order.TransID] = order;
                SendRPCResCreateBillingOrder(order);
                return;
            }
            int bought;
            _record.BoughtToday.TryGetValue(g.ItemMallID, out bought);
            if ((g.IsDayLimitedItem && bought >= g.LimitedAmount) || !_record.Pay(g.CurrencyItem, g.CurrencyAmount))
            {
                SendRPCResBuyItemMall(false, loot.ToArray());
                return;
            }
            _record.BoughtToday[g.ItemMallID] = bought + 1;
            if (g.ItemType == (int)MallServieceEnum.Egg)
                for (ulong i = 0; i < g.ItemAmount; i++)
                {
                    bool reset;
                    LotteryAttributeData drawn;
                    string error;
                    if (LotteryAttributeData.RandKey(_record.DrawRandom, g.ItemMallID, 0, out reset, out drawn, out error))
                        loot.Add(_record.Give(drawn.ItemTypeID, 1));
                }
            else
                loot.Add(_record.Give(g.ItemTypeID, g.ItemAmount));
            SendProps();
            SendRPCResBuyItemMall(true, loot.ToArray());
        }

        /// <summary>
        /// Settles an open order: when the store charged it, the mall points are added, the deposit
        /// grows and the VIP level follows it; otherwise the order just closes.
        /// </summary>
        protected override void OnRPCReqUpdateBillingState(bool result, BillingData billingData)
        {
            BillingData order;
            bool paid = _record.Orders.TryGetValue(billingData.TransID, out order) && result
                && billingData.PurchaseState == (byte)PurchaseState.Purchased;
            _record.Orders.Remove(billingData.TransID);
            if (paid)
            {
                _record.MallPoint += order.MallPointAmount;
                _record.Deposit += order.MallPointAmount;
                _record.VIPLv = VIPAttributeData.GetLevel(_record.Deposit);
                billingData.PurchaseState = (byte)PurchaseState.Finished;
                SendProps();
            }
            SendRPCResUpdateBillingState(paid, billingData);
        }

        /// <summary>The asked member's public facts; MemberID 0 when there is none.</summary>
        protected override void OnRPCReqGetMemberInfoData(ulong memberID)
        {
            PlayerRecord r = Member(memberID);
            SendRPCResGetMemberInfoData(r == null ? new MemberInfoData() : new MemberInfoData
            {
                MemberID = r.MemberID, NickName = r.Nickname, CharTypeID = r.Chars[0].CharTypeID,
                Exp = r.RankExp, DepositValue = r.Deposit,
            });
        }

        /// <summary>Once per cooldown (Parameter 34 seconds): 5 mall points sent by mail.</summary>
        protected override void OnRPCReqGetWatchCMReward()
        {
            bool ok = DateTime.Now >= _record.LastWatchCM.AddSeconds(Parameter(34, 10800));
            if (ok)
            {
                _record.LastWatchCM = DateTime.Now;
                _record.Mail.Add(new MailItemData
                {
                    RowID = (ulong)DateTime.Now.Ticks, FromName = "", DescribeID = MailDescibeType.WatchCMReward, ItemType = ItemType.Item,
                    TypeID = ItemAttributeData.MallPointID, Quantity = 5, RemainTime = TimeSpan.FromDays(7),
                });
            }
            // LobbyAgentBase has no Send wrapper for this answer.
            SendRPC((int)RPC.ResGetWatchCMReward, ok);
        }
    }
}
