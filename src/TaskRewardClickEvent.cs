/*
 * Callback type that receives a task ID as an int and returns nothing.
 */
using UnityEngine;

public delegate void TaskRewardClickEvent(int taskID);
