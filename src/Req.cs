/// <summary>
/// Request codes sent to the server. A reply uses the same code plus 50000, so a new request needs
/// a matching Resp member at that value.
/// </summary>
public enum Req
{
        //获取武将列表
        ACTORLIST_REQ = 10001,
        //增加经验
        ADDEXP_REQ = 10002,
        //客户端杀怪请求
        DGNKILL_REQ = 10003,
        //武将加点
        JUMPMAP_REQ = 10004,
        //提升潜能
        POTENTIALSPRO_REQ = 10005,
        //提升武将资质
        QUALIFICATIONPRO_REQ = 10006,
        //开始战斗挂机
        AUTOONLINE_REQ = 10007,
        //停止挂机
        STOPAUTO_REQ = 10008,

        //离线体力刷新请求
        GETACTOREXP_REQ = 10009,
        //杀死怪物请求
        KILLMON_REQ = 10010,
        //打boss请求
        PKBOSS_REQ = 10011,
        //发送聊天请求
        CHATMSG_REQ = 10012,
        //设置组队身份请求
        SETNATION_REQ=10013,
        //请求获取当前地图组队列表请求
        FETCHLIST_REQ = 10014,
        //组队冲关
        ENTERBATTLE_REQ = 10015,
        //组队升级
        LEVBATTLE_REQ = 10016,
        //队员选择国家
        NATIONCONFIRM_REQ = 10017,
        //长连接 补血
        FULLBLOOD_REQ = 10018,
        //添加装备
        EQUIPT_REQ = 10019,
        //熔炼装备
        SUCCINCT_REQ = 10020,
        //分解装备
        DECOM_REQ = 10021,
        //强化装备
        STRONG_REQ = 10022,
        //打孔
        OPENHOLE_REQ = 10023,
        //镶嵌
        ADDSTONE_REQ = 10024,
        //拆卸
        REMOVESTONE_REQ = 10025,
        //洗练
        FRESHCHIP_REQ = 10026,
        //精铸
        REFINING_REQ = 10027,
        //获取大厅基本信息
        FAMEMINE_REQ = 10028,
        //刷新武将
        FAMEWORD_REQ = 10029,
        //获取大厅排行
        FAMEPAGE_REQ = 10030,
        //获取竞技悬赏信息
        FAMERIVAL_REQ = 10031,
        //刷新挑战对象
        FAMEPK_REQ = 10032,
        //竞技找人
        FAMESPEED_REQ = 10033,
        //採集
        FAMECOL_REQ = 10034,
        //阵型相关
        FORMATION_REQ = 10035,
        //长连心跳
        HEATBEAT_REQ = 10036,
        //武将客栈刷新
        HEROREFREH_REQ = 10037,
        //武将客栈列表
        HEROLIST_REQ = 10038,
        //武将客栈招募
        HEROHIRE_REQ = 10039,
        //武将客栈解雇
        HEROFIRE_REQ = 10040,
        //消耗品使用
        ITEMUSE_REQ = 10041,
        //武将初始化
        CREATEUSER_REQ = 10042,
        //图形验证码
        REGISTERUSER_REQ = 10043,
        //登陆
        LOGIN_REQ = 10044,
        //邮件列表
        MAILLIST_REQ = 10045,
        //邮件详情
        MAILDETAIL_REQ = 10046,
        //邮件删除
        MAILDELETE_REQ = 10047,
        //领取邮件奖励
        MAILCOLLECT_REQ = 10048,
        //无双合击
        MERGE_REQ = 10049,
        //塔请求
        TOWER_REQ = 10050,
        //破除或者守护
        TOWERDL_REQ = 10051,
        /// <summary>
        /// Second member of the 10051/10052 pair under the comment above.
        /// </summary>
        TOWERDF_REQ = 10052,
        //塔中打层
        TOWERPK_REQ = 10053,
        //补血
        TOWERBLOOD_REQ = 10054,
        //请求背包数据
        PACKAGEDATA_REQ = 10055,
        //演武请求
        EXERCISE_REQ = 10056,
        //取消演武
        CANCELEXER_REQ = 10057,
        //历练请求
        ACTORPRA_REQ= 10058,
        //出售武将物品请求
        SELLITEM_REQ = 10059,
        //请求商店列表
        SHOPMSG_REQ = 10060,
        //请求技能列表
        SKILLLIST_REQ = 10061,
        //拉取任务列表
        TASKLIST_REQ = 10062,
        //接任务
        ACCEPTTASK_REQ = 10063,
        //提交任务
        SUBMITTASK_REQ = 10064,
        //获取国家任务
        NATIONTASK_REQ = 10065,
        //刷新国家任务
        REFNATIONTASK_REQ = 10066,
        //拉取交易行列表
        TRADELIST_REQ =10067,
        //拉取装备详情
        WEAPONDETAIL_REQ = 10068,
        //拉取玩家摆摊物品
        PLAYERSTALL_REQ = 10069,
        //上架统一接口
        SELL_REQ = 10070,
        //购买交易行物品
        BUY_REQ = 10071,
        //选择服务器
        CHOSESVR_REQ =10072,
        //注销
        LOGOUT_REQ = 10073,
        //交换金币请求
        GOLD_REQ = 10074,
        //在线请求
        SHOP_HERO_REQ= 10075,
        //拉活动列表
        FETCH_ACTIVITY_REQ = 10076,
        //更新活动数据
        UPDATE_ACTIVITY_REQ = 10077,
        //领取活动宝箱
        COLLECT_ACTIVITYCHEST_REQ = 10078,

        /// <summary>
        /// 拉去地图玩家列表
        /// </summary>
        FETCH_MAP_PLAYERS_REQ = 10079,
        /// <summary>
        /// 拉去打野列表
        /// </summary>
        FETCH_TODAY_HUNT_REQ = 10080,
        /// <summary>
        /// 请求开始担当警卫
        /// </summary>
        TRY_GUARD_REQ = 10081,
        /// <summary>
        /// 请求拉去陷阱信息
        /// </summary>
        FETCH_TRAP_PLOT_REQ = 10082,
        /// <summary>
        /// 请求更新陷阱信息
        /// </summary>
        UPDATE_TRAP_PLOT_REQ = 10083,
        /// <summary>
        /// 请求拉去猎品
        /// </summary>
        FETCH_PREY_REQ = 10084,
        /// <summary>
        /// 开始打野
        /// </summary>
        TRY_HUNTING_REQ = 10085,
        /// <summary>
        /// 更新SKey
        /// </summary>
        UPDATE_SKEY_REQ = 10086,
        /// <summary>
        /// 寻宝信息
        /// </summary>
        TREASUREINFO_REQ = 10087,
        /// <summary>
        /// 借宝箱寻宝
        /// </summary>
        BEGTREASURE_REQ = 10088,
        /// <summary>
        /// 通过寻宝获得物品
        /// </summary>
        DIGTREASURE_REQ = 10089,
        /// <summary>
        /// 进入竞技场
        /// </summary>
        ENTERARENA_REQ = 10090,
        /// <summary>
        /// 离开竞技场
        /// </summary>
        LEAVEARENA_REQ = 10091,
        /// <summary>
        /// 返回 玩家排名 挑战者列表
        /// </summary>
        FETCHARENA_REQ = 10092,
        /// <summary>
        /// 发起竞技场挑战
        /// </summary>
        PKARENA_REQ = 10093,
        /// <summary>
        /// 竞技场挑战确认
        /// </summary>
        PKARENACONFIRM_REQ = 10094,
        /// <summary>
        /// 使用竞技场buf
        /// </summary>
        USEARENABUF_REQ =10095,
        /// <summary>
        /// 刷新挑战者列表
        /// </summary>
        REFRESHARENAFIGHTER_REQ =  10096 ,
        /// <summary>
        /// 拉取签到数据
        /// </summary>
        FETCH_SIGNIN_DATA_REQ  = 10097,
        /// <summary>
        /// 再次签到
        /// </summary>
        UPDATE_SIGNIN_DATA_REQ = 10098,
        /// <summary>
        /// 领取签到宝箱
        /// </summary>
        COLLECT_SIGNIN_CHEST_REQ = 10099,
        /// <summary>
        /// 拉取vip信息
        /// </summary>
        FETCH_VIP_DATA_REQ = 10100,
        /// <summary>
        /// 充值
        /// </summary>
        RECHARGE_VIP_REQ = 10101,
        /// <summary>
        /// 领取vip礼包
        /// </summary>
        COLLECT_VIP_CHEST_REQ = 10102,
        /// <summary>
        /// 拉取官衙信息
        /// </summary>
        FETCH_OFFICAL_REQ = 10103,
        /// <summary>
        /// 捐铜钱
        /// </summary>
        DONATE_COIN_OFFICAL_REQ = 10104,
        /// <summary>
        /// 捐装备
        /// </summary>
        DONATE_EQUIP_OFFICAL_REQ = 10105,
        /// <summary>
        /// 开始副本
        /// </summary>
        AUTODUNGEON_REQ = 10106,
        /// <summary>
        /// 暂停副本
        /// </summary>
        PAUSE_AUTO_DUNGEON_REQ = 10107,
        /// <summary>
        /// 收取经验
        /// </summary>
        COLLECT_AUTO_DUNGEON_REQ = 10108,
        //领取流亡出现的奖励
        COLLECT_RUNOFF_REQ = 10109,
        /// <summary>
        /// 设置自动攻塔层数
        /// </summary>
        AUTO_DEFEAT_TOWER_REQ = 10110,
        //增加好友
        ADD_FRIEND_REQ = 10113,
        //删除好友
        DELETE_FRIEND_REQ = 10115,
        //增加黑名单
        ADD_FRIEND_BLACK_REQ = 10114,
        //删除黑名单
        DELETE_BLACK_REQ = 10116,
        //取得好友列表
        GET_FRIEND_REQ = 10111,
        //取得黑名单
        GET_BLACK_REQ = 10112,
        //抓捕好友
        ARREST_FRIEND_REQ = 10117,
        //放走好友
        SAVE_FRIEND_REQ = 10118,
        //使用好友
        WORK_FRIEND_REQ = 10119,
        /// <summary>
        /// 获取推荐好友
        /// </summary>
        FETCH_SUGGEST_REQ = 10120,
        /// <summary>
        /// Reply is COLLECT_SLAVE_REWARD_RESP 60121.
        /// </summary>
        COLLECT_SLAVE_REWARD_REQ = 10121,
        /// <summary>
        ///城外历练
        /// </summary>
        PRACTICE_REQ = 10122,
        /// <summary>
        ///  取消城外历练
        /// </summary>
        CLOSE_PRACTICE_REQ = 10123,
        /// <summary>
        /// 加速历练
        /// </summary>
        QUCKLY_FINISH_REQ = 10124,
        /// <summary>
        /// 客服付费
        /// </summary>
        CLIENT_SERVICE_PAY_REQ = 10126,
        /// <summary>
        /// Reply is TOWER_DOUBLE_POLL_RESP 60127.
        /// </summary>
        TOWER_DOUBLE_POLL_REQ = 10127,
        /// <summary>
        /// Reply is TOWER_HEALTH_POLL_RESP 60128.
        /// </summary>
        TOWER_HEALTH_POLL_REQ = 10128,
        /// <summary>
        /// Reply is USE_AUTO_GOODS_RESP 60129.
        /// </summary>
        USE_AUTO_GOODS_REQ = 10129,
        /// <summary>
        /// Listed after 10129 but numbered 10125; the reply is GET_ONLINE_RSP 60125.
        /// </summary>
        GET_ONLINE_REQ = 10125,
        QUICKEN_ONE_HOUR_REQ=10130,//请求  快速获得经验
        OFFICAL_RANK_REQ =10131,//官衙排名
        FIRST_RECHARGE_REQ = 10132,
        CHARGECOLLECT_REQ = 10133,//领取充值奖励  
        CHARGEEQUIEMENT_REQ = 10136,//首充返回
        GET_CURRDAY_REWARD_REQ =10134,//请求领取当日在线奖励
        GET_CONDAY_REWARD_REQ = 10135,//请求领取当日在线奖励
        /// <summary>
        /// Reply is GET_OWNER_INFO_RSP 60139.
        /// </summary>
        GET_OWNER_INFO_REQ = 10139,
        SEND_TASK_FINISH_REQ = 10138,//发送任务完成请求
}
