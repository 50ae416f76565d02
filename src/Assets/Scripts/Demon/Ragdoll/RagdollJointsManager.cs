/*
 * Records each joint's rest pose on Awake, copies a live skeleton's local pose onto the ragdoll in
 * synicJoints, and schedules RecycleMe five seconds later to restore the rest pose and return the
 * object to DemonManager. While the game is paused, joint rigidbodies sleep, and each pause during
 * a pending recycle adds three seconds, which RecycleMe spends by rescheduling itself once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RagdollJointsManager : Demon
{
    public string RootName = "root"; 
    Transform _myTransform;
    Renderer _myRenderer;

    Vector3[] JointsPosition;

    Vector3[] JointsScale;

    Quaternion[] JointsRotation;

    float _delayedTime = 0;

    void Awake()
    {
        // A name such as "7(Clone)" gives 7; any other text left in the name makes Convert.ToInt32
        // throw.
        MY_ID = Convert.ToInt32(name.Replace("(Clone)", string.Empty));
        _myTransform = transform;

        FillJointList(_myTransform.FindChild(RootName));

        // Must follow FillJointList, since the arrays are sized from JOINT_LIST.
        FillJointsVectorMatrices();

        _myRenderer = _myTransform.FindChild(RootName).renderer;
    }

    void OnEnable()
    {
        GameplayManager.Instance.onPauseGameChanged += HandleOnPauseGameChanged;
    }

    void OnDisable()
    {
        GameplayManager.Instance.onPauseGameChanged -= HandleOnPauseGameChanged;
    }

    void HandleOnPauseGameChanged(bool val)
    {
        if (val)
        {
            if (JOINT_LIST != null)
            {
                for (int i = 0; i < JOINT_LIST.Count; i++)
                {
                    if (JOINT_LIST[i].rigidbody)
                        JOINT_LIST[i].rigidbody.Sleep();
                }
            }
            // Pauses add up: two pauses before RecycleMe fires add six seconds, however long each
            // pause lasts.
            if (IsInvoking("RecycleMe"))
                _delayedTime += 3.0f;
        }
        else
        {
            if (JOINT_LIST != null)
            {
                for (int i = 0; i < JOINT_LIST.Count; i++)
                {
                    if (JOINT_LIST[i].rigidbody)
                        JOINT_LIST[i].rigidbody.WakeUp();
                }
            }
        }
    }

    void FillJointsVectorMatrices()
    {
        JointsPosition = new Vector3[JOINT_LIST.Count];

        JointsScale = new Vector3[JOINT_LIST.Count];

        JointsRotation = new Quaternion[JOINT_LIST.Count];

        for (int i = 0; i < JOINT_LIST.Count; i++)
        {
            JOINT_LIST[i].tag = "Ragdoll";
            JointsPosition[i] = JOINT_LIST[i].localPosition;
            JointsScale[i] = JOINT_LIST[i].localScale;
            // Rotation is stored in world space, unlike position and scale, and RecycleMe restores
            // it the same way.
            JointsRotation[i] = JOINT_LIST[i].rotation;
        }
    }

    void RecycleMe()
    {
        // Spends the whole added delay in one re-invoke; clearing it lets the next call recycle.
        if (_delayedTime > 0)
        {
            Invoke("RecycleMe",_delayedTime);
            _delayedTime = 0;
        }
        else
        {
            for (int i = 0; i < JOINT_LIST.Count; i++)
            {
                JOINT_LIST[i].localPosition = JointsPosition[i];
                JOINT_LIST[i].localScale = JointsScale[i];
                JOINT_LIST[i].rotation = JointsRotation[i];
            }

            DemonManager.Instance.RecycleDemonRagdoll(gameObject, MY_ID);
        }
    }

    public void synicJoints(List<Transform> joints)
    {
        for(int i=0; i<JOINT_LIST.Count;i++)
        {
            // joints must follow JOINT_LIST's order and be at least as long.
            JOINT_LIST[i].localRotation = joints[i].localRotation;
            JOINT_LIST[i].localPosition = joints[i].localPosition;
        }
        // Drops any delay left over from an earlier use before the five-second countdown.
        _delayedTime = 0;
        Invoke("RecycleMe",5);
    }

    public void SetTexture(Texture2D texture){
       _myRenderer.material.mainTexture=texture;
    }
}
