/*
 * One breakable piece inside a larger obstacle. Player contact is reported as a hit. Damage lowers
 * its strength until it reports its destruction, tells the root obstacle two parents up to explode
 * by this piece's ID, and hides itself.
 */
using UnityEngine;
using System;

public class InnerObstacle : ObstacleCollision 
{
	private ObstacleCollision _rootObstacleCollsionScript;

    public int ID
    {
        get;
        set;
    }

    protected override void Start()
    {
        base.Start();
        // The GameObject's name must be an integer string, e.g. "3" gives ID 3; any other name
        // makes Convert.ToInt32 throw.
        ID = Convert.ToInt32(this.name);
        _rootObstacleCollsionScript = _myTransform.parent.parent.GetComponent<ObstacleCollision>();
    }

    protected override void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            GameplayManager.Instance.ReportHittingObstacle(1);
            PureSolidImpact(other);
        }
        else if (other.tag == "Enemy")
        {
        }
    }

    public override void DoImpactOnMe(float damage)
    {
        _currentStrength -= damage;
        if (_currentStrength <= 0)
        {
            // Reports a quarter of STRENGTH, truncated, e.g. STRENGTH 10 gives (int)2.5 = 2.
            GameplayManager.Instance.ReportDestroyedObstacle((int)(STRENGTH * 0.25f));
            _rootObstacleCollsionScript.DoMultiExplosion(ID);
            BlowMeUp();
            CameraManager.Instance.ShakeCamera(1f);
        }
    }
	
    public void BlowMeUp()
    {
        this.gameObject.SetActiveRecursively(false);
        if (FinalExpolsion)
        {
            // The explosion is spawned only when FinalExpolsion is assigned.
            Instantiate(FinalExpolsion, _myTransform.position, _myTransform.rotation);
			
			ExplosionForce(100f, 20f);
        }
	    IS_FRAGILE =  true;
    }


    public override void ResetObject()
    {
        // Clears the IS_FRAGILE flag that BlowMeUp set and refills strength so the piece can be
        // hit again.
        IS_FRAGILE = false;
        _currentStrength = STRENGTH;
    }
}
