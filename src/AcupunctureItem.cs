/*
 * Drives the skill panel's cave map. Each map sprite is one cave with three levels, whose config
 * ids are expected to run 3i+1 to 3i+3, and the player's cave count decides which caves look open,
 * which one can be upgraded and which connecting lines are drawn thick. InitBase looks up the
 * config table and the UI nodes once. InitAcupunctureItem then resets every cave, redraws the
 * lines and applies the current player's progress, so currentPlayer must be set before calling it.
 * UpgradeCave only raises OnUpgradeCave, and SetUpgradeCave later applies the confirmed result to
 * the sprites and unlocks the next cave.
 */
using UnityEngine;
using System.Collections.Generic;

public class AcupunctureItem {
    /// <summary>
    /// Arguments are the target config id, an operation code, the player, the practice cost taken
    /// from GetNextAcupuncture, a free book slot or -1, and the sprite index.
    /// </summary>
    public delegate void UpgradeCaveHandler(int cave,int op,PlayerData data,int practice,int bookIndex,int caveIndex);
    public UpgradeCaveHandler OnUpgradeCave;
    GameObject skillPanel;
    SkillPanel panelJs;
    //修炼Panel
    public GameObject tabAcupunctureItem;
    //xuewei图
    public CaveMap map;
    //玩家 数据
    public PlayerData currentPlayer;
    private Dictionary<int,Acupuncture> config;
    UILabel lblPractice;
    UILabel lblQualification;

    /// <summary>
    /// Connecting line of each cave with a parent, keyed by defaultId / 3; sprite 2 whose first
    /// entry has id 7 gets key 7 / 3 = 2, so keys match the sprite indexes that SetPlayerCave and
    /// SetUpgradeCave look up.
    /// </summary>
    Dictionary<int,UISlicedSprite> lineMap;

    public FrontWindowsCave fw;

    /// <summary>
    /// The panel must carry a SkillPanel component and the child paths that InitBase searches, or
    /// the lookups fail.
    /// </summary>
    public AcupunctureItem(GameObject skillPanel) {
        this.skillPanel = skillPanel;
        panelJs = skillPanel.GetComponent<SkillPanel>();
        InitBase();
    }

    public void InitBase() {
        config = TableMgr.Instance.GetConfig<Acupuncture>();
        tabAcupunctureItem = skillPanel.transform.FindChild("TabAcupunctureItem").gameObject;
        map = tabAcupunctureItem.transform.FindChild("AcupunctureMap/Panel/map").GetComponent<CaveMap>();
        lblPractice = tabAcupunctureItem.transform.FindChild("Top/Practice/value").GetComponent<UILabel>();
        lblQualification = tabAcupunctureItem.transform.FindChild("Top/Qualification/value").GetComponent<UILabel>();
        lineMap =new Dictionary<int, UISlicedSprite>();
    }

    public void InitAcupunctureItem() {
        // InitCave must run first because InitLine reads superior and defaultId, and SetPlayerCave
        // needs the lines in lineMap; SetCurrentPlayerCaves then refills the ids that InitCave
        // zeroed.
        InitCave();
        InitLine();
        SetPlayerCave();
        SetCurrentPlayerCaves();
        InitPlayerStatus();
    }


    //划线
    private void PaintLine(CaveSprite pCave,CaveSprite dCave,GameObject node) {
        // The line is placed at the midpoint and stretched along x: parent at (0,0) and child at
        // (40,30) give position (20,15), length 50 and 3 units of thickness.
        Vector3 dir = dCave.sprite.transform.localPosition - pCave.sprite.transform.localPosition;
        dir.z=0;
        GameObject obj = Object.Instantiate(map.line) as GameObject;
        UISlicedSprite instance=obj.GetComponent<UISlicedSprite>();
        lineMap[dCave.defaultId / 3] = instance;
        // Lines are parented to the given node so they share its layout with the cave sprites.
        UnGfx.Attach(node.transform, obj.transform);
        obj.transform.localPosition = pCave.sprite.transform.localPosition + dir / 2;
        obj.transform.localScale = new Vector3(dir.magnitude, 3, 1);
        dir.Normalize();
        // Rotating the unit x axis onto the direction turns the stretched sprite to point from
        // parent to child.
        obj.transform.localRotation = Quaternion.FromToRotation(Vector3.right, dir);
    }

    //配置每一个cave
    private void InitCave() {
        for(int i=0;i<map.sprites.Length;i++) {
            // superior is a 1-based index of the parent sprite, and 0 means the cave has no
            // incoming line.
            map.sprites[i].superior=config[i*3+1].line;
            map.sprites[i].defaultId=config[i*3+1].id;
            // Id 0 marks a cave that has no learned level; GetAcupuncture, GetNextAcupuncture,
            // GetSchedule and UpgradeCave all test for it.
            map.sprites[i].id-=map.sprites[i].id;
            map.sprites[i].obj.collider.enabled=false;
            map.sprites[i].sprite.spriteName = "ui_skill_xuewei_unopen";
            map.sprites[i].sprite.transform.localScale = new Vector3(panelJs.caveSize,panelJs.caveSize, 1);
        }
    }

    //配置线路
    private void InitLine() {
        // Lines from an earlier init are destroyed before the map is rebuilt, so calling
        // InitAcupunctureItem again does not stack duplicates.
        foreach(KeyValuePair<int,UISlicedSprite> kvp in lineMap) {
            Object.Destroy(kvp.Value);
        }
        lineMap.Clear();

        map.lineSprite.spriteName="ui_skill_xuewei_line02";
        for(int i=0;i<map.sprites.Length;i++) {
            if(map.sprites[i].superior!=0) {
                // Converts the 1-based superior to the array index of the parent cave.
                PaintLine(map.sprites[map.sprites[i].superior-1],map.sprites[i],map.dottedLineNode);
            }
        }
    }

    //设置playerCave
    private void SetPlayerCave() {
        int cave=currentPlayer.cave;

        // cave = 7 gives quo = 2: sprites 0 and 1 are complete and shown open, and sprite 2
        // becomes the enlarged, clickable current cave.
        int quo=cave/3;//完整
        // When every cave is complete quo equals the sprite count, so no cave is highlighted.
        if(quo<map.sprites.Length) {
            map.sprites[quo].sprite.spriteName = "ui_skill_xuewei_bottom";
            map.sprites[quo].sprite.transform.localScale=new Vector3(panelJs.caveBSize, panelJs.caveBSize, 1);
            map.sprites[quo].obj.collider.enabled = true;
        }
        for(int i=0;i<quo;i++) {
            map.sprites[i].sprite.spriteName = "ui_skill_xuewei_open";
        }
        // The bound includes quo, so the line leading into the current cave is thickened as well;
        // lineMap[i] exists only for caves whose superior is not 0, which the test below checks.
        for(int i=0;i<=quo && i<map.sprites.Length;i++) {
            if(map.sprites[i].superior>0) {
                var scale = lineMap[i].transform.localScale;
                scale.y = 8;
                lineMap[i].transform.localScale = scale;
                lineMap[i].spriteName = "ui_skill_xuewei_line01";
            }
        }
    }

    public void SetCurrentPlayerCaves() {
        int s = 3;
        // Fills ids from the player's total: cave = 7 gives sprites 0 and 1 ids 3 and 6, and since
        // rem = 1, sprite 2 gets id 7.
        int quo=currentPlayer.cave/s;
        int rem=currentPlayer.cave%s;
        for(int i=0;i<quo;i++)
            map.sprites[i].id = (i+1)*s;
        // Without a remainder the current cave keeps id 0 from InitCave, meaning nothing is
        // learned there yet.
        if(rem!=0)
            map.sprites[quo].id = quo*s+rem;
    }

    //升级穴道请求
    public void UpgradeCave(int n) {
        // The target is the cave's first level when it is unlearned, otherwise the following id:
        // id 7 targets 8.
        int cave = 0;
        int bookIndex = -1;
        //是新穴道
        if(map.sprites[n].id==0) {
            cave=map.sprites[n].defaultId;
        } else {
            cave = map.sprites[n].id + 1;
        }
        // The request stops silently when the player's exercise is below the practice requirement
        // of the target level.
        if(cave>0 && currentPlayer.exercise < config[cave].practice) {
            return;
        }
        Acupuncture acu = GetNextAcupuncture(n);
        // For levels that need a book, the first empty slot (-1) in equiptBooks is passed on; when
        // none is empty, bookIndex stays -1.
        if(acu.bookUp) {
            int i = System.Array.FindIndex(currentPlayer.equiptBooks, b => { return b == -1; });
            bookIndex = i != -1 ? i : bookIndex;
        }
        //1为修炼
        OnUpgradeCave(cave,1,currentPlayer,acu.practice,bookIndex,n);
    }

    public void SetUpgradeCave(PlayerData data,SkillData skilldData) {
        // Results for other players are ignored so that only the shown player's map changes.
        if(data.id!=currentPlayer.id) {
            return;
        }
        if(fw!=null) {
            fw.Close();
        }
        // Mirrors UpgradeCave: an unlearned cave jumps to its first level, and a learned one moves
        // up one id.
        if(map.sprites[skilldData.caveIndex].id==0) {
            map.sprites[skilldData.caveIndex].id = map.sprites[skilldData.caveIndex].defaultId;
        } else {
            map.sprites[skilldData.caveIndex].id++;
        }
        
        //是最后穴道过渡到新穴道
        if(currentPlayer.cave/3 == skilldData.caveIndex+1 && map.sprites.Length>skilldData.caveIndex+1) {
            var scale = lineMap[skilldData.caveIndex + 1].transform.localScale;
            scale.y = 8;
            lineMap[skilldData.caveIndex + 1].transform.localScale = scale;
            lineMap[skilldData.caveIndex + 1].spriteName = "ui_skill_xuewei_line01";
            map.sprites[skilldData.caveIndex + 1].sprite.spriteName = "ui_skill_xuewei_bottom";
            map.sprites[skilldData.caveIndex + 1].sprite.transform.localScale=new Vector3(panelJs.caveBSize, panelJs.caveBSize, 1);
            map.sprites[skilldData.caveIndex + 1].obj.collider.enabled=true;
            map.sprites[skilldData.caveIndex].sprite.spriteName = "ui_skill_xuewei_open";
            map.sprites[skilldData.caveIndex].sprite.transform.localScale = new Vector3(panelJs.caveSize, panelJs.caveSize, 1);
            map.sprites[skilldData.caveIndex].obj.collider.enabled = false;
        }
        InitPlayerStatus();
    }

    //升级后查看是不是最末级 角色升级后最后一级 不可操作 添加效果
    public bool IsMostLevel(int n) {
        // True on a cave's third level: defaultId 4 and id 6 give 2; an unlearned cave (id 0)
        // gives a negative difference and is false.
        return map.sprites[n].id - map.sprites[n].defaultId == 2;
    }

    public Acupuncture GetAcupuncture(int n) {
        if(map.sprites[n].id == 0) {
            return config[map.sprites[n].defaultId];
        } else {
            return config[map.sprites[n].id];
        }
    }

    //获取下一级
    public Acupuncture GetNextAcupuncture(int n) {
        if(map.sprites[n].id==0) {
            return config[map.sprites[n].defaultId];
        } else {
            // When the next id is missing, or has remainder 1 and so is the first level of another
            // cave, the current level is returned instead.
            if(config.ContainsKey(map.sprites[n].id+1)) {
                Acupuncture temp = config[map.sprites[n].id + 1];
                if(temp.id%3==1) {
                    temp = GetAcupuncture(n);
                }
                return temp;
            } else {
                return GetAcupuncture(n);
            }
        }
    }

    //获取穴位的等级
    public int GetSchedule(int n) {
        if(map.sprites[n].id==0) {
            return 0;
        } else {
            // Maps an id to its level within the cave, 1 to 3: id 7 gives 1, and id 6 gives 0,
            // which is reported as 3.
            return map.sprites[n].id%3==0 ? 3 :map.sprites[n].id%3;
        }
    }

    //初始化 修为 资质
    public void InitPlayerStatus() {
        // The exercise value feeds the practice label and the practice value feeds the
        // qualification label.
        lblPractice.text = currentPlayer.exercise.ToString();
        lblQualification.text = currentPlayer.practice.ToString();
    }
}
