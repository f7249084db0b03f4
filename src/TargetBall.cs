/*
 * A target ball is marked on its first hit by a Ball-tagged object, turns red and reports to
 * GameController. It is removed once at least one second has passed and it has nearly stopped.
 */
using UnityEngine;

public class TargetBall : MonoBehaviour {

	public bool willDestroy;

	private Rigidbody _rigidbody;

	private float lifeTime;

	void Awake()
	{
		_rigidbody = GetComponent<Rigidbody>();
	}



	public void OnCollisionEnter(Collision collision)
	{
		
		// willDestroy makes sure each target is reported to BallDestroy only once, even after
		// further hits.
		if(collision.gameObject.CompareTag("Ball") && !willDestroy)
		{
			BallController.instance.shakeIfFirstTouch(collision.gameObject.GetComponent<Rigidbody>().velocity.magnitude);
			willDestroy = true;
			lifeTime = 1f;
			ChangeColorToDestroy();
			GameController.instance.BallDestroy();
		}

	}

	public void ChangeColorToDestroy()
	{
		GetComponent<MeshRenderer>().material.color = Color.red;
	}


	void FixedUpdate()
	{
		if(willDestroy)
		{
			lifeTime -= Time.fixedDeltaTime;
			// Both conditions must hold: a ball still rolling after 1 s stays until its speed
			// drops to 0.15 or below.
			if(_rigidbody.velocity.magnitude <= 0.15f && lifeTime <= 0)
			{
				DestroyBall();
			}
		}

	}


	void DestroyBall()
	{		
		Destroy(this.gameObject);
	}

}
