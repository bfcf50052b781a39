/*
 * Each frame, keeps this object 10 units above its parent, facing straight down with its up toward
 * the parent's back.
 */
using UnityEngine;

public class BlobShadowController : MonoBehaviour
{
	private Transform mTranform;

	private void Start()
	{
		mTranform = transform;
	}

	private void Update()
	{
		mTranform.position = mTranform.parent.position + Vector3.up * 10f;
		mTranform.rotation = Quaternion.LookRotation(-Vector3.up, -mTranform.parent.forward);
	}
}
