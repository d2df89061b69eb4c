/*
 * Moves the main player to the configured idle spot for their level. It can be triggered by the
 * "AutoRobot" UI command or by the "Robot" console command with an explicit level. While idle time
 * remains, the player is first asked to stop idling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutoRobotSys :ISystem
{
    Dictionary<int, Robot> robotMap;
	public void Start()
	{
        robotMap = TableMgr.Instance.GetConfig<Robot>();
        CmdTable.RegisterCommand("Robot", GoRobot);
	}

    public  void ShutDown()
    { 
    
    }

    public void RegisterAbr()
    {
        
    }

    [UICommandHandlerAttribute("AutoRobot")]
    public UIBase AutoRobot(bool flag)
    {
        // Only a true flag acts, and it always returns null, so no panel is tracked for this
        // command.
        if (flag)
        {
            if (ActorManager.Instance.leftAutoTime > 0)
            {
                Fiber.Instance.StartCoroutine(IsJumpMapTo());
            }
            else
            {
                int level = ActorManager.Instance.GetMainPlayer().level;
                // The configured point is split into a map id and a position: the map is point /
                // 100 by integer division, e.g. 10203 gives 102, and the full point is passed as a
                // string.
                WorldMgr.Instance.GoMapPos(robotMap[level].point / 100, robotMap[level].point.ToString());
            }
        }
        return null;
    }

    IEnumerator IsJumpMapTo()
    {
        MessageBox mb = MessageBox.Create(MsgBoxBtn.Both);
        mb.Text = "挂机中不能移动，是否取消挂机";
        yield return Fiber.Instance.StartCoroutine(mb.DoModel());
        if (mb.status == MsgBoxClick.Ok)
        {
            // StopAutoOnLine only sends the stop request, and the move starts without waiting for
            // its reply.
            AutoOnLineManager.Instance.StopAutoOnLine();
            int level = ActorManager.Instance.GetMainPlayer().level;
            WorldMgr.Instance.GoMapPos(robotMap[level].point / 100, robotMap[level].point.ToString());
        }
    }
    
    private void GoRobot(params string[] args)
    {
        // The level comes from args[1] via int.Parse.
        int level = int.Parse(args[1]);
        WorldMgr.Instance.GoMapPos(robotMap[level].point / 100, robotMap[level].point.ToString());
    }
}
