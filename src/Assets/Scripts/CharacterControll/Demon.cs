/*
 * Base for enemy characters: shared state lives in properties that subclasses fill, such as
 * transforms, forces, distances, target and status. Helpers turn the root or body toward a target
 * by easing each frame, and measure where the target lies using dot products. Turning happens in
 * two steps: ChangeDirection records the goal, and ChangeDirectionUpdate eases toward it until
 * within 5 degrees. Most behaviour methods are empty virtual hooks, including FlageTrigger, which
 * receives the code strings sent by trigger children. AmIIdle returns an idle instance to
 * DemonManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class Demon : MonoBehaviour
{
    protected CharacterController MY_CONTROLLER;

    /// <summary>
    /// プレイヤーのステータス
    /// Idle->動作停止中・何もしていない
    /// Wait->範囲外でブレる
    /// Trace->単純に近づく動き
    /// Block->ブロックして身をまもる
    /// Attack->普通に攻撃
    /// Catch->特殊攻撃
    /// SpecialMove->時々特殊な動き
    /// Dead->やられちゃった
    /// </summary>
    public enum DemonStatus
    {
        /// <summary>
        /// Idle is 0, so an unassigned MY_STATUS reads as Idle, the one state AmIIdle acts on.
        /// </summary>
        Idle = 0,
        Wait = 1,
        Trace = 2,
        Attack = 3,
        Attack2 = 4,
        Attack3 = 5,
        Block = 6,
        Jump = 7,
        Catch = 8,
        SpecialMove = 9,
        Flee = 10,
        Dead = 11,
        Sleep = 12
    }

    #region プロパティ領域
    /// <summary>
    /// ID
    /// </summary>
    public int MY_ID
    {
        get;
        set;
    }

    /// <summary>
    /// テクスチャ
    /// </summary>
    public Texture2D MY_TEXTURE
    {
        get;
        set;
    }
    
    /// <summary>
    /// ステータス
    /// </summary>
    public DemonStatus MY_STATUS;

    /// <summary>
    /// 自分が有効かどうか
    /// </summary>
    public bool ENABLED
    {
        get;
        set;
    }

    /// <summary>
    /// 新しく出来たモンスターかどうか
    /// </summary>
    public bool IS_FRESH
    {
        get;
        set;
    }

    /// <summary>
    /// ターゲットの座標を格納
    /// </summary>
    public Transform TARGET_TRANSFORM
    {
        get;
        set;
    }

    /// <summary>
    /// 子供のジョイント群を取得する
    /// </summary>
    public List<Transform> JOINT_LIST
    {
        get;
        set;
    }
    /// <summary>
    /// 自分自身のTransform
    /// </summary>
    protected Transform MY_TRANSFORM
    {
        get;
        set;
    }

    /// <summary>
    /// BodyのみのTransform
    /// </summary>
    protected Transform MY_BODY
    {
        get;
        set;
    }

    /// <summary>
    /// 自分自身モデルのみのTransform
    /// </summary>
    protected Transform MY_MESH_BODY
    {
        get;
        set;
    }

    /// <summary>
    /// Renderer
    /// </summary>
    protected Renderer MY_RENDERER
    {
        get;
        set;
    }

    /// <summary>
    /// アニメーションを格納する
    /// </summary>
    protected Animation MY_ANIMATION
    {
        get;
        set;
    }

    /// <summary>
    /// 重力
    /// </summary>
    protected float GRAVITY_FORCE
    {
        get;
        set;
    }

    /// <summary>
    /// モンスターの最大浮遊力
    /// </summary>
    protected float MAX_FLY_FORCE
    {
        get;
        set;
    }

    /// <summary>
    /// モンスター現在の浮遊力
    /// </summary>
    protected float CURRENT_FLY_FORCE
    {
        get;
        set;
    }

    /// <summary>
    /// 前進のスピード
    /// </summary>
    protected float FORWARD_FORCE
    {
        get;
        set;
    }

    /// <summary>
    /// 横方向のスピード
    /// </summary>
    protected float HORIZONTAL_FORCE
    {
        get;
        set;
    }

    /// <summary>
    /// ターゲットと止まる距離
    /// </summary>
    protected float IDLE_DISTANCE
    {
        get;
        set;
    }
    /// <summary>
    /// ターゲットに近づく距離
    /// </summary>
    protected float TRACE_DISTANCE
    {
        get;
        set;
    }

    /// <summary>
    /// ターゲットが視界外
    /// </summary>
    protected float OUT_OF_RANGE_DISTANCE
    {
        get;
        set;
    }

    /// <summary>
    /// モンスターの力
    /// </summary>
    protected float STRENGTH
    {
        get;
        set;
    }
    /// <summary>
    /// モンスターが回転するスピード
    /// </summary>
    protected float ROTATION_SPEED
    {
        get;
        set;
    }

    /// <summary>
    /// モンスターのBODYが回転するスピード
    /// </summary>
    protected float BODY_ROTAION_SPEED
    {
        get;
        set;
    }

    /// <summary>
    /// 方向転換しているかどうか 
    /// </summary>
    protected bool IS_CHANGING_DIRECTION
    {
        get;
        set;
    }

    /// <summary>
    /// 新しい方向
    /// </summary>
    protected Quaternion NEW_ROTATION
    {
        get;
        set;
    }
    #endregion

    /// <summary>
    /// ターゲットの方向にBodyが回転する
    /// </summary>
    protected void MakeBodyFaceTarget(Vector3 targetPosition)
    {
        // The Slerp factor is speed times frame time, clamped to 1. For example, speed 5 at 60 fps
        // gives about 0.083, so each frame closes roughly 8% of the remaining angle and eases in
        // without landing exactly.
        Quaternion newRotation = Quaternion.LookRotation(targetPosition - MY_BODY.position, Vector3.up);
        MY_BODY.rotation = Quaternion.Slerp(
                                        MY_BODY.rotation,
                                        newRotation,
                                        BODY_ROTAION_SPEED * Time.deltaTime
                                       );
    }
    /// <summary>
    /// ターゲットの方向にBodyが回転する(QUATERNION 値)
    /// </summary>
    protected void MakeBodyFaceTarget(Quaternion targetRotation)
    {
        // Same easing as the position overload, but the caller supplies the final rotation
        // directly.
        MY_BODY.rotation = Quaternion.Slerp(
                                        MY_BODY.rotation,
                                        targetRotation,
                                        BODY_ROTAION_SPEED * Time.deltaTime
                                       );
    }

    /// <summary>
    /// ターゲットの方向になる
    /// </summary>
    protected void FaceTarget(Vector3 targetPosition)
    {
        // Turns the whole root in world space at ROTATION_SPEED, while MakeBodyFaceTarget turns
        // only MY_BODY.
        Quaternion newRotation = Quaternion.LookRotation(targetPosition - MY_TRANSFORM.position, Vector3.up);
        MY_TRANSFORM.rotation = Quaternion.Slerp(
                                        MY_TRANSFORM.rotation,
                                        newRotation,
                                        ROTATION_SPEED * Time.deltaTime
                                       );
    }
    /// <summary>
    /// ターゲットの方向になる
    /// </summary>
    protected void FaceTarget(Quaternion newRotation)
    {
        // Works on localRotation, so newRotation is taken relative to the parent; it matches world
        // rotation only when the parent is unrotated.
        MY_TRANSFORM.localRotation = Quaternion.Slerp(
                                           MY_TRANSFORM.localRotation,
                                           newRotation,
                                           ROTATION_SPEED * Time.deltaTime
                                          );
    }

    /// <summary>
    /// ルートジョイントをもらって、ジョイントリストを設置する
    /// </summary>
    protected void FillJointList(Transform root)
    {
        // Each call replaces the list, with the root first.
        JOINT_LIST = new List<Transform>();
        JOINT_LIST.Add(root);
        // ルートの下パラレルでどんどん加えていく
        GetChildern(root);
    }

    /// <summary>
    /// 子供をもらう
    /// </summary>
    private void GetChildern(Transform parent)
    {
        // Depth-first: each child is added and then its whole subtree before its next sibling. For
        // example, root A with children B (holding C) and D gives A, B, C, D.
        int count = parent.childCount;
        for (int i = 0; i < count; i++)
        {
            JOINT_LIST.Add(parent.GetChild(i));
            GetChildern(parent.GetChild(i));
        }
    }

    /// <summary>
    /// 前の方向性を取得（-1から１で出る）
    /// -1が後ろで左右偏位の意味は無い
    /// </summary>
    protected float GetForwardDirection()
    {
        // TARGET_TRANSFORM must be set. The dot of unit vectors is the cosine of the angle: 1
        // straight ahead, 0 beside, -1 behind, and about 0.71 at 45 degrees. Height differences
        // count because the vector is not flattened.
        Vector3 targetDir = (TARGET_TRANSFORM.position - MY_TRANSFORM.position).normalized;

        float direction = Vector3.Dot(targetDir, MY_TRANSFORM.forward);

        return direction;
    }

    /// <summary>
    /// サイドの方向性を取得（-1から１で出る）
    /// -1が左で左右偏位の意味は無い
    /// </summary>
    protected float GetSideDirection()
    {
        // Positive means the target is on this object's right, negative on its left.
        Vector3 targetDir = (TARGET_TRANSFORM.position - MY_TRANSFORM.position).normalized;

        float direction = Vector3.Dot(targetDir, MY_TRANSFORM.right);

        return direction;
    }

    /// <summary>
    /// 前の方向性を取得（-1から１で出る）
    /// -1が後ろで左右偏位の意味は無い
    /// ターゲットの正面が今の自分の背位置に戻る
    /// </summary>
    protected float GetTargetForwardDirection()
    {
        // The vector runs from the target toward this object and is checked against the target's
        // facing: 1 means this object is in front of the target, -1 behind it.
        Vector3 directionFromTarget = (MY_TRANSFORM.position - TARGET_TRANSFORM.position).normalized;

        float direction = Vector3.Dot(directionFromTarget, TARGET_TRANSFORM.forward);

        return direction;
    }

    /// <summary>
    /// サイドの方向性を取得（-1から１で出る）
    /// -1が左で左右偏位の意味は無い
    /// ターゲットの正面が今の自分の位置に戻る
    /// </summary>
    protected float GetTargetSideDirection()
    {
        // Positive means this object is on the target's right side.
        Vector3 directionFromTarget = (MY_TRANSFORM.position - TARGET_TRANSFORM.position).normalized;

        float direction = Vector3.Dot(directionFromTarget, TARGET_TRANSFORM.right);

        return direction;
    }

    /// <summary>
    /// 方向転換する
    /// </summary>
    public void ChangeDirection(Vector3 direction)
    {
        // Each call keeps 80% of forward speed (10 becomes 8, then 6.4 on a second call) and stops
        // sideways movement.
        FORWARD_FORCE *= 0.8f;
        HORIZONTAL_FORCE = 0f;

        // Only y is relative, added to the current yaw; x and z are absolute. For example, yaw 90
        // with direction (0, 180, 0) gives yaw 270 with zero pitch and roll.
        NEW_ROTATION = Quaternion.Euler(direction.x, MY_TRANSFORM.eulerAngles.y + direction.y, direction.z);

        // ChangeDirectionUpdate clears this flag once the turn completes.
        IS_CHANGING_DIRECTION = true;
    }
    /// <summary>
    /// 方向転換Update
    /// </summary>
    protected void ChangeDirectionUpdate()
    {
        // Uses a fixed rate of 5 per second rather than ROTATION_SPEED.
        MY_TRANSFORM.rotation = Quaternion.Slerp(MY_TRANSFORM.rotation, NEW_ROTATION, 5f * Time.deltaTime);

        // Easing only approaches the goal, so within 5 degrees it snaps exactly and ends the turn.
        if (Quaternion.Angle(MY_TRANSFORM.rotation, NEW_ROTATION) <= 5f)
        {
            MY_TRANSFORM.rotation = NEW_ROTATION;
            IS_CHANGING_DIRECTION = false;
        }
    }

    /// <summary>
    /// Empty hook that receives FlageTrigger codes such as "P_B", "R", "L", "T" or "BT".
    /// </summary>
    public virtual void FlageTrigger(string str)
    {

    }

    /// <summary>
    /// バレットから銃弾を食らってしまった時の処理
    /// </summary>
    public virtual void HitBYBullet(float damage)
    {

    }
    /// <summary>
    /// リセットする
    /// </summary>
    public virtual void ResetDemon()
    {
        // Puts MY_TEXTURE back on the renderer; overrides need to call this base to keep that
        // reset.
        MY_RENDERER.material.mainTexture = MY_TEXTURE;
    }

    public virtual void DisableDemon()
    {

    }

    public virtual void LaunchAttack()
    {

    }
    public virtual void LaunchAttack2()
    {

    }

    public virtual void FinishAttack()
    {

    }

    public virtual void FinishAttack2()
    {

    }

    public virtual void SetIdle()
    {

    }

    public virtual void ShowAllRenderers(bool val)
    {

    }

    public virtual void PenetrateObstacle(Transform obsTrans)
    {

    }

    /// <summary>
    /// 自分が終わった時
    /// </summary>
    public virtual void AmIIdle()
    {
        // Acts only in Idle: it disables the demon first, then passes the object and MY_ID to
        // DemonManager.Instance.RecycleDemon.
        if (MY_STATUS == DemonStatus.Idle)
        {
            Debug.Log("Yes, I'm");
            DisableDemon();
            DemonManager.Instance.RecycleDemon(gameObject, MY_ID);
        }
    }
}
