/*
 * Models an obstacle that reacts to player contact and to damage, moving from an intact state to a
 * fragile state and then switching itself off. Player triggers go to PureSolidImpact or
 * FragileImpact, depending on ObstacleType and IS_FRAGILE. DoImpactOnMe lowers _currentStrength,
 * and when it runs out it calls BlowUpPureSolid, which leaves a Solide obstacle fragile, or
 * BlowUpFragile, which disables it. Explosions hand out distance-scaled damage to nearby enemies.
 * When MultiExplosion is set, a Job coroutine blows up the inner parts one by one and follows the
 * game's pause event, and ResetObject restores the starting state so the obstacle can be reused.
 */
using UnityEngine;
using System.Collections;

public class ObstacleCollision : MonoBehaviour 
{	
	public enum Obstacles
	{
		Solide,
		Fragile
	};
	
	public GameObject Expolsion;
	public GameObject FinalExpolsion;
	
	public Obstacles ObstacleType;
			
	/// <summary>
	/// Remaining strength. It starts at STRENGTH and drops to 20% of it when a solid obstacle
	/// becomes fragile, so STRENGTH 50 leaves 10.
	/// </summary>
	protected float _currentStrength;
	public float STRENGTH;
	public float ReverseStrength;
	public int Damage;
	
	public bool CollsionFragile;
    public bool MultiExplosion;
	
	protected bool _moveBack;
	
	protected GameObject _fragileGO;
	protected GameObject _rootTrigger;
	protected Transform _myTransform;
	
    /// <summary>
    /// For a Solide obstacle this flag marks the second, already-broken stage. For a Fragile
    /// obstacle it is true from Start onward.
    /// </summary>
    protected bool IS_FRAGILE
    {
        get;
        set;
    }

    private InnerObstacle[] _innerCollisions;

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a disabled obstacle gets no pause events.
        // GameplayManager.Instance must already exist.
        GameplayManager.Instance.onPauseGameChanged += HandleOnPauseGameChanged;
    }

    void OnDisable()
    {
        GameplayManager.Instance.onPauseGameChanged -= HandleOnPauseGameChanged;
    }

    private void HandleOnPauseGameChanged(bool val)
    {
        // True means the game is paused. Only a running job is paused and only a paused job is
        // resumed.
        if (val)
        {
            if (_multiExplosionsJob != null && _multiExplosionsJob.running)
            {
                _multiExplosionsJob.pause();
            }
        }
        else
        {
            if(_multiExplosionsJob != null && _multiExplosionsJob.paused)
			{
				_multiExplosionsJob.unPause ();
			}
				
        }
    }


    protected virtual void Start()
    {
        if (this.tag == "Wall" || this.tag == "DoorWall")
        {
            // These tags override the inspector value. Damage 3 passes the Damage > 2 checks, so
            // their fragile impacts also push nearby enemies.
            Damage = 3;
        }
		    
        _myTransform = this.transform;
        if (ObstacleType == Obstacles.Fragile)
        {
            IS_FRAGILE = true;
        }
        _moveBack = true;
        _currentStrength = STRENGTH;
        if (MultiExplosion)
        {
            // MultiExplosion needs a child named "Inner". The array order sets the ids that
            // DoMultiExplosion and DestroyAllParts skip.
            Transform _inner = _myTransform.FindChild("Inner");
            _innerCollisions = _inner.GetComponentsInChildren<InnerObstacle>();
        }
    }


	protected virtual void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
            // Reported on every player contact, before the obstacle type is checked.
            GameplayManager.Instance.ReportHittingObstacle (1);
			switch(ObstacleType)
			{
				case Obstacles.Solide:
					// A solid obstacle that has already broken once is disabled on the next
					// contact, and its flag is cleared.
					if(IS_FRAGILE)
					{
						FragileImpact(other);
						IS_FRAGILE = false;
					}
					else
					{	
						PureSolidImpact(other);
					}
					break;
				
				case Obstacles.Fragile:
					FragileImpact(other);
					break;
			}
		}
		else if (other.tag == "Enemy")
		{
		}
	}
	
	//STATE 1
	protected void PureSolidImpact(Collider other)
	{
		if(CollsionFragile)
		{
            BlowUpPureSolid();
		}
		if(Player.Instance.IS_INVINCIBLE && this.tag == "DestroyableObstacle")
		{
			Player.Instance.ApplyReverseForce(ReverseStrength * 0.01f);
            BlowUpPureSolid();
		}
		else if (Player.Instance.IS_SUPER_BLAST || Player.Instance.IS_DOUBLE_GIANT_GUNS || Player.Instance.IS_PLAZMA_BURST_GUNS)
        {
            if (_moveBack)
            {
                Player.Instance.JustMoveMeBack();
            }
        }
		
   	    // Runs on every path, so the player always takes Damage from a solid contact.
   	    Player.Instance.CollidedWithSolide(Damage, this); 
	}

    private void BlowUpPureSolid()
    {
        if (StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Single)
        {
            _fragileGO = ObstacleManager.Instance.FetchSingleSpecialObstacle(_myTransform);
        }
        // Cutting strength to 20% means the fragile stage falls to far less damage.
        _currentStrength = STRENGTH * 0.2f;
        IS_FRAGILE = true;
        if (Expolsion)
        {
            Instantiate(Expolsion, _myTransform.position, _myTransform.rotation);
            ExplosionForce(200f, 40f);
            CameraManager.Instance.ShakeCamera(1f);
        }
    }
	
	//STATE 2
	void FragileImpact(Collider other)
	{		
		if(_fragileGO)
		{
		    _fragileGO.SetActiveRecursively(false);
		}
		
		// Turns off this obstacle and its linked fragile object first, then applies 10% of
		// ReverseStrength to the player.
		this.gameObject.SetActiveRecursively(false);
		
		Player.Instance.ApplyReverseForce(ReverseStrength * 0.1f);
        Player.Instance.CollidedWithScattered(Damage); 
		
		if (StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Single)
		{
			ObstacleManager.Instance.FetchSingleObstacleRag(_myTransform);
		}
		
		if(Damage > 2)
		{
			ExplosionForce(100f, 20f);
		}
	}
	
	void BlowUpFragile()
	{
		if(_fragileGO)
		{
		    _fragileGO.SetActiveRecursively(false);
		}
		
		this.gameObject.SetActiveRecursively(false);
		
		if (StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Single)
		{
			ObstacleManager.Instance.FetchSingleObstacleRag(_myTransform);
		}
		
		if (FinalExpolsion)
		{
			Instantiate(FinalExpolsion, _myTransform.position, _myTransform.rotation);
			ExplosionForce(100f, 20f);
		}
		else if(Damage > 2)
		{
			ExplosionForce(100f, 20f);
		}
	}
	
	protected void ExplosionForce(float val, float radius)
	{		
		Collider[] _col = Physics.OverlapSphere(_myTransform.position, radius);
		foreach(Collider hit in _col)
		{
			// Damage falls off by 1% of val per unit of distance. With val 100, an enemy 20 units
			// away gets 100 - 100*20*0.01 = 80.
			float _value = val - (val * Vector3.Distance(_myTransform.position,hit.transform.position) * 0.01f);
			
			if(hit.tag == "Enemy")
			{
				hit.SendMessage("HitBYBullet",_value,SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public virtual void DoImpactOnMe(float damage)
	{
		_currentStrength -= damage;
		if(_currentStrength <= 0)
		{
			if (ObstacleType == Obstacles.Solide)
			{
				if (IS_FRAGILE)
				{
					BlowUpFragile();
					IS_FRAGILE = false;
				}
				else
				{
                    // The report is a quarter of STRENGTH, truncated, so STRENGTH 50 reports 12.
                    GameplayManager.Instance.ReportDestroyedObstacle((int)(STRENGTH * 0.25f));
					BlowUpPureSolid();
				}
			}
			else if (ObstacleType == Obstacles.Fragile)
			{
                GameplayManager.Instance.ReportDestroyedObstacle((int)(STRENGTH * 0.25f));
				BlowUpFragile();
			}
		}
	}
	
    private Job _multiExplosionsJob;

    public void DoMultiExplosion(int id)
    {
        // Any earlier sequence is killed first, so only one runs at a time.
        if (_multiExplosionsJob != null)
        {
            _multiExplosionsJob.kill();
        }
        _multiExplosionsJob = Job.make(DestroyAllParts(id), true);
        _multiExplosionsJob.jobComplete += (bool wasKilled) =>
        {
        };
    }

    IEnumerator DestroyAllParts(int startWithID)
    {
        // Every part except the one named by startWithID blows up, 0.1 s apart. With 5 parts and
        // id 2, four explode over about 0.4 s, and then the obstacle disables itself.
        for (int i = 0; i < _innerCollisions.Length; i++)
        {
            if (i == startWithID)
                continue;
            _innerCollisions[i].BlowMeUp();
            yield return new WaitForSeconds(0.1f);
        }
        this.gameObject.SetActiveRecursively(false);
        _multiExplosionsJob.kill();
    }

    public virtual void ResetObject()
    {
        if (_multiExplosionsJob != null)
        {
            _multiExplosionsJob.kill();
        }
        // Clears the flag first so that a Solide obstacle returns to its intact stage, while a
        // Fragile one is set back to fragile.
        IS_FRAGILE = false;
        if (ObstacleType == Obstacles.Fragile)
        {
            IS_FRAGILE = true;
        }
        _currentStrength = STRENGTH;
        if (MultiExplosion)
        {
            // Relies on Start having filled _innerCollisions.
            foreach (var item in _innerCollisions)
            {
                item.ResetObject();
            }
        }
    }
}
