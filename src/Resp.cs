/// <summary>
/// Response codes. Each code is its request code plus 50000: LOGIN_REQ 10044 pairs with LOGIN_RESP
/// 60044. Codes in the 110000 range have no request in Req and arrive unasked. Every value is
/// explicit, so reordering members is harmless, but changing a number breaks the pairing.
/// </summary>
public enum Resp
{
        /// <summary>
        /// 武将列表
        /// </summary>
        ACTORLIST_RESP = 60001,
        /// <summary>
        /// 加经验
        /// </summary>
        ADDEXP_RESP = 60002,
        /// <summary>
        ///副本杀怪返回
        /// </summary>
        DGNKILL_RESP = 60003,
        /// <summary>
        /// 加点
        /// </summary>
        JUMPMAP_RESP =  60004,
        /// <summary>
        /// 潜能加点
        /// </summary>
        POTENTIALSPRO_RESP = 60005,
        /// <summary>
        /// 武将属性加点
        /// </summary>
        QUALIFICATIONPRO_RESP = 60006,
        /// <summary>
        /// 开始挂机
        /// </summary>
        AUTOONLINE_RESP = 60007,
        /// <summary>
        /// 停止挂机
        /// </summary>
        STOPAUTO_RESP = 60008,
        /// <summary>
        ///杀怪响应
        /// </summary>
        KILLMON_RESP = 60010,
        /// <summary>
        ///打boss响应
        /// </summary>
        PKBOSS_RESP = 60011,
        /// <summary>
        ///聊天消息响应
        /// </summary>
        CHATMSG_RESP = 60012,
        /// <summary>
        ///设置列表响应长期号请求
        /// </summary>
        SETNATION_RESP = 60013,
        /// <summary>
        /// 过去列表响应
        /// </summary>
        FETCHLIST_RESP = 60014,
        /// <summary>
        /// 冲关响应
        /// </summary>
        ENTERBATTLE_RESP = 60015,
        /// <summary>
        ///升级响应
        /// </summary>
        LEVBATTLE_RESP = 60016,
        /// <summary>
        ///选择国家响应
        /// </summary>
        NATIONCONFIRM_RESP = 60017,
        /// <summary>
        /// 回血响应
        /// </summary>
        FULLBLOOD_RESP = 60018,
        /// <summary>
        ///添加装备
        /// </summary>
        EQUIPT_RESP = 60019,
        /// <summary>
        /// 熔炼装备
        /// </summary>
        SUCCINCT_RESP = 60020,
        /// <summary>
        /// 分解装备
        /// </summary>
        DECOM_RESP = 60021,
        /// <summary>
        /// 强化装备
        /// </summary>
        STRONG_RESP = 60022,
        /// <summary>
        ///打孔
        /// </summary>
        OPENHOLE_RESP = 60023,
        /// <summary>
        /// 镶嵌
        /// </summary>
        ADDSTONE_RESP =  60024,
        /// <summary>
        ///拆卸
        /// </summary>
        REMOVESTONE_RESP = 60025,
        /// <summary>
        ///洗练
        /// </summary>
        FRESHCHIP_RESP = 60026,
        /// <summary>
        ///精铸
        /// </summary>
        REFINING_RESP = 60027,
        /// <summary>
        /// 战功矿场响应
        /// </summary>
        FAMEMINE_RESP =60028,
        /// <summary>
        /// 点将
        /// </summary>
        FAMEWORD_RESP =60029,
        /// <summary>
        /// 排行
        /// </summary>
        FAMEPAGE_RESP = 60030,
        /// <summary>
        /// 竞技宿敌
        /// </summary>
        FAMERIVAL_RESP = 60031,
        /// <summary>
        ///混乱战场
        /// </summary>
        FAMEPK_RESP = 60032,
        /// <summary>
        /// 神行
        /// </summary>
        FAMESPEED_RESP = 60033,
        /// <summary>
        /// 采集
        /// </summary>
        FAMECOL_RESP = 60034,
        /// <summary>
        /// 阵型相关
        /// </summary>
        FORMATION_RESP = 60035,
        /// <summary>
        /// 心跳协议
        /// </summary>
        HEATBEAT_RESP = 60036,
        /// <summary>
        /// 刷新英雄
        /// </summary>
        HEROREFREH_RESP = 60037,
        /// <summary>
        /// 英雄列表
        /// </summary>
        HEROLIST_RESP = 60038,
        /// <summary>
        /// 招募英雄
        /// </summary>
        HEROHIRE_RESP = 60039,
        /// <summary>
        /// 出售英雄
        /// </summary>
        HEROFIRE_RESP = 60040,
        /// <summary>
        ///装备消耗品
        /// </summary>
        ITEMUSE_RESP = 60041,
        /// <summary>
        /// 创建角色长链
        /// </summary>
        CREATEUSER_RESP = 60042,
        /// <summary>
        /// 注册用户长链
        /// </summary>
        REGISTERUSER_RESP = 60043,
        /// <summary>
        ///登录
        /// </summary>
        LOGIN_RESP = 60044,
        /// <summary>
        /// 邮件列表
        /// </summary>
        MAILLIST_RESP  = 60045,
        /// <summary>
        /// 邮件详情
        /// </summary>
        MAILDETAIL_RESP = 60046,
        /// <summary>
        /// 邮件删除
        /// </summary>
        MAILDELETE_RESP = 60047,
        /// <summary>
        /// 领取邮件奖励
        /// </summary>
        MAILCOLLECT_RESP = 60048,
        /// <summary>
        ///合体
        /// </summary>
        MERGE_RESP  = 60049,
        /// <summary>
        /// 英雄`塔`上
        /// </summary>
        TOWER_RESP = 60050,
        //破除或者守护 回应
        TOWERDL_RESP = 60051,
        /// <summary>
        /// Second member of the 60051/60052 pair under the comment above; its request is
        /// TOWERDF_REQ 10052.
        /// </summary>
        TOWERDF_RESP = 60052,
        //打层
        TOWERPK_RESP = 60053,
        //补血
        TOWERBLOOD_RESP = 60054,
        /// <summary>
        /// 背包列表
        /// </summary>
        PACKAGEDATA_RESP = 60055,
        /// <summary>
        ///演武
        /// </summary>
        EXERCISE_RESP = 60056,
    /// <summary>
    /// 取消演武
    /// </summary>
        CANCELEXER_RESP = 60057,
        /// <summary>
        ///历练
        /// </summary>
        ACTORPRA_RESP  = 60058,
        /// <summary>
        /// 卖出装备物品
        /// </summary>
        SELLITEM_RESP  = 60059,
        /// <summary>
        ///商店列表
        /// </summary>
        SHOPMSG_RESP = 60060,
        /// <summary>
        ///技能列表
        /// </summary>
        SKILLLIST_RESP = 60061,
        /// <summary>
        /// 任务列表 
        /// </summary>
        TASKLIST_RESP  = 60062,
        /// <summary>
        /// 接受任务
        /// </summary>
        ACCEPTTASK_RESP = 60063,
        /// <summary>
        /// 提交任务
        /// </summary>
        SUBMITTASK_RESP = 60064,
        /// <summary>
        /// 国家任务
        /// </summary>
        NATIONTASK_RESP = 60065,
        /// <summary>
        /// 刷新国家任务
        /// </summary>
        REFNATIONTASK_RESP = 60066,
        /// <summary>
        /// 交易行列表
        /// </summary>
        TRADELIST_RESP   = 60067,
        /// <summary>
        /// 装备详情
        /// </summary>
        WEAPONDETAIL_RESP = 60068,
        /// <summary>
        ///玩家摆摊
        /// </summary>
        PLAYERSTALL_RESP = 60069,
        /// <summary>
        ///金币交易购买
        /// </summary>
        SELL_RESP = 60070,
        /// <summary>
        ///购买武将
        /// </summary>
        BUY_RESP = 60071,
        /// <summary>
        ///国家报名
        /// </summary>
        NATIONVIDEO_RESP = 110001,
        /// <summary>
        /// 亡国
        /// </summary>
        NATIONEND_RESP = 110002,
        /// <summary>
        /// 战役
        /// </summary>
        BATTLEINFO_RESP = 110003,
        /// <summary>
        /// 战斗
        /// </summary>
        BATTLEBEG_RESP = 110004,
        /// <summary>
        /// 掉落
        /// </summary>
        DROP_RESP = 110005,
        /// <summary>
        /// 打塔
        /// </summary>
        TOWERLOSE_RESP = 110006,
        /// <summary>
        ///打boss开始 
        /// </summary>
        BOSSBEGIN_RESP = 110007,
        /// <summary>
        ///打boss结束
        /// </summary>
        BOSSEND_RESP = 110008,
         //推送消息
        PUSHMSG_RESP = 110009,
        //选择服务器
        CHOSESVR_RESP = 60072,
        //注销
        LOGOUT_RESP =60073,
        //被迫下线
        PUSHOFFLINE_RESP = 110010,
        //交换金币
        GOLD_RESP = 60074,
        //回应打在线
        SHOP_HERO_RESP=60075,
        /// <summary>
        /// 请求活动列表
        /// </summary>
        FETCH_ACTIVITY_RESP = 60076,
        /// <summary>
        /// Pairs with UPDATE_ACTIVITY_REQ 10077.
        /// </summary>
        UPDATE_ACTIVITY_RESP = 60077,
        /// <summary>
        /// 通知有可领取的活动宝箱
        /// </summary>
        COLLECT_ACTIVITYCHEST_RESP = 60078,
        /// <summary>
        /// 请求打野列表返回
        /// </summary>
        FETCH_MAP_PLAYERS_RSP = 60079,
        /// <summary>
        /// Pairs with FETCH_TODAY_HUNT_REQ 10080. The 60081 to 60083 codes come after 60085 in the
        /// listing but keep their own values.
        /// </summary>
        FETCH_TODAY_HUNT_RSP = 60080,
        
        /// <summary>
        /// Pairs with FETCH_PREY_REQ 10084.
        /// </summary>
        FETCH_PREY_RESP = 60084,
        /// <summary>
        /// 打野返回
        /// </summary>
        TRY_HUNTING_RESP = 60085,
        /// <summary>
        /// Pairs with TRY_GUARD_REQ 10081. The suffix here is _RSP, not _RESP, so a search on one
        /// spelling misses the other.
        /// </summary>
        TRY_GUARD_RSP = 60081,
        /// <summary>
        /// Pairs with FETCH_TRAP_PLOT_REQ 10082.
        /// </summary>
        FETCH_TRAP_PLOT_RSP = 60082,
        /// <summary>
        /// Pairs with UPDATE_TRAP_PLOT_REQ 10083.
        /// </summary>
        UPDATE_TRAP_PLOT_RSP = 60083,
        /// <summary>
        /// 更新SKey
        /// </summary>
        UPDATE_SKEY_RESP = 60086,
        /// <summary>
        /// 寻宝信息
        /// </summary>
        TREASUREINFO_RESP = 60087,
        /// <summary>
        /// 借宝箱寻宝
        /// </summary>
        BEGTREASURE_RESP = 60088,
        /// <summary>
        /// 通过寻宝获得物品
        /// </summary>
        DIGTREASURE_RESP = 60089,
        /// <summary>
        /// 进入竞技场
        /// </summary>
        ENTERARENA_RESP = 60090,
        /// <summary>
        /// Pairs with LEAVEARENA_REQ 10091.
        /// </summary>
        LEAVEARENA_RESP = 60091,
        /// <summary>
        /// 返回 玩家排名 挑战者列表
        /// </summary>
        FETCHARENA_RESP = 60092,
        /// <summary>
        /// 竞技场挑战返回
        /// </summary>
        PKARENA_RESP = 60093,
        /// <summary>
        /// 竞技场推送:挑战开始
        /// </summary>
        PUSH_AREA_BEG_RESP = 110011,
        /// <summary>
        /// 竞技场推送:挑战数据
        /// </summary>
        PUSH_AREA_FIGHTER_RESP = 110012,
        /// <summary>
        /// 竞技场推送:挑战结束
        /// </summary>
        PUSH_AREA_END_RESP = 110013,
        /// <summary>
        /// 竞技场挑战返回
        /// </summary>
        PKARENACONFIRM_RESP = 60094,
        /// <summary>
        /// 使用竞技场buf
        /// </summary>
        USEARENABUF_RESP =  60095,
        /// <summary>
        /// 刷新挑战者列表
        /// </summary>
        REFRESHARENAFIGHTER_RESP = 60096,
        /// <summary>
        /// 竞技场推送初始数据
        /// </summary>
        PUSH_AREA_INFO = 110014,
        /// <summary>
        /// 拉取签到数据返回
        /// </summary>
        FETCH_SIGNIN_DATA_RSP = 60097,
        /// <summary>
        /// 更新签到数据
        /// </summary>
        UPDATE_SIGNIN_DATA_RSP = 60098,
        /// <summary>
        /// Pairs with COLLECT_SIGNIN_CHEST_REQ 10099.
        /// </summary>
        COLLECT_SIGNIN_CHEST_RSP = 60099,
        /// <summary>
        /// 推送离线经验
        /// </summary>
        PUSH_OFFLINE_EXP = 110015,
        /// <summary>
        /// 拉取vip信息
        /// </summary>
        FETCH_VIP_DATA_RESP = 60100,
        /// <summary>
        /// 充值
        /// </summary>
        RECHARGE_VIP_RESP = 60101,
        /// <summary>
        /// 领取vip礼包
        /// </summary>
        COLLECT_VIP_CHEST_RESP = 60102,
        /// <summary>
        /// 官衙
        /// </summary>
        FETCH_OFFICAL_RSP = 60103,
        /// <summary>
        /// Pairs with DONATE_COIN_OFFICAL_REQ 10104.
        /// </summary>
        DONATE_COIN_OFFICAL_RSP = 60104,
        /// <summary>
        /// Pairs with DONATE_EQUIP_OFFICAL_REQ 10105.
        /// </summary>
        DONATE_EQUIP_OFFICAL_RSP = 60105,
        /// <summary>
        /// 副本
        /// </summary>
        AUTODUNGEON_RSP = 60106,
        /// <summary>
        /// Pairs with PAUSE_AUTO_DUNGEON_REQ 10107.
        /// </summary>
        PAUSE_AUTO_DUNGEON_RSP = 60107,
        /// <summary>
        /// Pairs with COLLECT_AUTO_DUNGEON_REQ 10108.
        /// </summary>
        COLLECT_AUTO_DUNGEON_RSP = 60108,
        /// <summary>
        /// 流亡返回
        /// </summary>
        PUSH_RUNOFF_REWARD = 110016,
        /// <summary>
        /// Pairs with COLLECT_RUNOFF_REQ 10109, which claims the reward pushed by
        /// PUSH_RUNOFF_REWARD.
        /// </summary>
        COLLECT_RUNOFF_RSP = 60109,
        /// <summary>
        /// Pairs with AUTO_DEFEAT_TOWER_REQ 10110.
        /// </summary>
        AUTO_DEFEAT_TOWER_RESP = 60110,
        //好友
        ADD_FRIEND_RESP=60113,
        DELETE_FRIEND_RESP=60115,
        ADD_FRIEND_BLACK_RESP=60114,
        DELETE_BLACK_RESP=60116,
        GET_FRIEND_RESP=60111,
        GET_BLACK_RESP=60112,
        ARREST_FRIEND_RESP=60117,
        SAVE_FRIEND_RESP = 60118,
        WORK_FRIEND_RESP = 60119,
        FETCH_SUGGEST_RESP = 60120,
        /// <summary>
        /// Pairs with COLLECT_SLAVE_REWARD_REQ 10121.
        /// </summary>
        COLLECT_SLAVE_REWARD_RESP = 60121,
        /// <summary>
        /// 锻炼返回
        /// </summary>
        PRACTICE_RSP = 60122,
        /// <summary>
        /// Pairs with CLOSE_PRACTICE_REQ 10123.
        /// </summary>
        CLOSE_PRACTICE_RSP = 60123,
        /// <summary>
        /// Pairs with QUCKLY_FINISH_REQ 10124. The request name is spelled differently, so match on
        /// the number.
        /// </summary>
        QUICK_FINISH_RSP = 60124,
        /// <summary>
        /// 客服付费
        /// </summary>
        CLIENT_SERVICE_PAY_RESP = 60126,
        /// <summary>
        /// Pairs with TOWER_DOUBLE_POLL_REQ 10127.
        /// </summary>
        TOWER_DOUBLE_POLL_RESP = 60127,
        /// <summary>
        /// Pairs with TOWER_HEALTH_POLL_REQ 10128.
        /// </summary>
        TOWER_HEALTH_POLL_RESP = 60128,
        /// <summary>
        /// Pairs with USE_AUTO_GOODS_REQ 10129.
        /// </summary>
        USE_AUTO_GOODS_RESP = 60129,
        /// <summary>
        /// 获取离线信息返回
        /// </summary>
        GET_ONLINE_RSP = 60125,
        QUICKEN_ONE_HOUR_RSP = 60130,//收取挂机经验时间
        /// <summary>
        /// Pairs with OFFICAL_RANK_REQ 10131.
        /// </summary>
        OFFICAL_RANK_RSP = 60131,
        /// <summary>
        /// Pairs with FIRST_RECHARGE_REQ 10132.
        /// </summary>
        FIRST_RECHARGE_RESP = 60132,
        CHARGECOLLECT_RESP = 60133,//领取累计充值
        /// <summary>
        /// Pairs with CHARGEEQUIEMENT_REQ 10136.
        /// </summary>
        CHARGEEQUIEMENT_RESP = 60136,
        GET_CURRDAY_REWARD_RSP = 60134,//领取当日在线奖励
        GET_CONDAY_REWARD_RSP = 60135,//领取每日在线奖励
        /// <summary>
        /// Pairs with GET_OWNER_INFO_REQ 10139.
        /// </summary>
        GET_OWNER_INFO_RSP = 60139,
        /// <summary>
        /// Sits in the 60000 range but has no 10137 request in Req.
        /// </summary>
        PUSH_QUEST_FINISH = 60137,
        SEND_TASK_FINISH_RESP = 60138,//发送任务完成状态返回
        
}
