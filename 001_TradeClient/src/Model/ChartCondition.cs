using TradeClient.Utils;
using System;

namespace TradeClient.Model
{
    /// <summary>
    /// Query filter shared by many report requests; each request copies only the fields it uses.
    /// </summary>
    public class ChartCondition
    {

        public ChartCondition()
        {
        }

        /// <summary>
        /// Builds a filter for trader dealnum, dates as strings, and day type 1 for today or 2 for
        /// the previous day.
        /// </summary>
        public ChartCondition(int searchType, long dealnum, String beginTime, String endTime, int typeOfTime)
        {
            SearchType = searchType;
            Deal_num = dealnum;
            BeginTime = beginTime;
            EndTime = endTime;
            TypeOfTime = typeOfTime;
        }

        /// <summary>
        /// 搜索类型
        /// 0:交易员 1:邀约转让发行项 2:客户账户实时数据 3:用户操作记录 4:客户账户流水 5:交易员账户流水 6:成交记录查询
        /// 7:撤单查询 8:待成交查询 9:持仓查询 10:持仓汇总查询 11:平仓记录查询 12:交易员账户实时 13:银行流水
        /// </summary>
        public int SearchType { get; set; }
        /// <summary>
        /// 交易员ID的记录, 判断用户是否拥有该交易员的查看权限 =0表示传参无效:待修改
        /// </summary>
        public long Deal_num { get; set; }
        /// <summary>
        /// 用户登录名
        /// </summary>
        public String UserName { get; set; }
        /// <summary>
        /// 查询状态(若查DST_UPA_M,取值为0-初创数据；1-未发布；2-已发布)
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public String BeginTime { get; set; }
        public String EndTime { get; set; }

        /// <summary>
        /// 日结时间类型
        /// 1指当日交易 2指前一日交易
        /// </summary>
        public int TypeOfTime { get; set; }
        //开始时间（yyyyMMdd）
        public uint Begin
        {
            get
            {
                // "2023-05-01"-style text becomes 20230501 once the dashes are removed; an empty
                // string gives 0. Any other non-digit character makes uint.Parse throw.
                if (!String.IsNullOrEmpty(BeginTime))
                {
                    return uint.Parse(BeginTime.Replace("-", ""));
                }
                return 0;

            }
        }
        //查询截止时间（yyyyMMdd）
        public uint End
        {
            get
            {
                // Same rule as Begin: empty gives 0, a dashed date gives yyyyMMdd.
                if (!String.IsNullOrEmpty(EndTime))
                {
                    return uint.Parse(EndTime.Replace("-", ""));
                }
                return 0;
            }
        }
        /// <summary>
        /// 分页当前下标
        /// </summary>
        public int PageIndex { get; set; }
        /// <summary>
        /// 分页大小
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 关键词搜索（交易员账户流水）
        /// </summary>
        public String Operator_name { get; set; }


        //OM7020查询请求 类型： 0 按报单查询 1 按成交查询 2 按平仓查询 3 按交易员得持仓汇总查询
        public int Type { get; set; }

        //报单号或成交号
        public int OrderNo { get; set; }
        /// <summary>
        /// 1 = 按报单号查询 2 = 按成交号单查询 0=所有

        /// </summary>
        public int OrderNoType { get; set; }
        /// <summary>
        /// 品种代码（以””结束的字符串）

        /// </summary>
        public String Ware_id { get; set; }
        /// <summary>
        /// 银行编码

        /// </summary>
        public String Bank_code { get; set; }
        /// <summary>
        /// 查询流水号

        /// </summary>
        public String Locstr { get; set; }
        /// <summary>
        /// 查询时间

        /// </summary>
        public String Inq_tm { get; set; }
        /// <summary>
        /// 功能码：
        ///0-余额查询
		///1-申报杂费查询
		///2-解约申请
		///3-存取款申请
		///4-冲正申请
		///5-非交易日银行加款完成情况查询
		///99-其它查询

        /// </summary>
        public int Func_code { get; set; }
        /// <summary>
        /// 查询商户标识（1=商户 有商户 代码 2=主办 无商户代码）

        /// </summary>
        public int Mch_sit_type { get; set; }
        /// <summary>
        /// 查询金额类型（1=清算余额（银行可取） 2=账户余额）

        /// </summary>
        public int Inq_amt_type { get; set; }




    }
}
