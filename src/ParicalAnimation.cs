/*
 * Coroutines that play particle effects held on listed child transforms: one switches legacy
 * ellipsoid emitters on for two seconds and then off, one activates particle system objects and
 * then hides a parent, and one activates a single particle object. Callers must run them with
 * StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParicalAnimation : MonoBehaviour {

    public List<Transform> particalTrans;
	public Transform particalTrans_ = null;
	public GameObject m_parent;

	public IEnumerator playAnimation(Vector3 pos_){
		foreach(Transform a in particalTrans){
			EllipsoidParticleEmitter parcle_ = a.GetComponent<EllipsoidParticleEmitter>();
			parcle_.emit =true;
		}
		yield return new WaitForSeconds (2f);

		foreach(Transform a in particalTrans){
			EllipsoidParticleEmitter parcle_ = a.GetComponent<EllipsoidParticleEmitter>();
			parcle_.emit =false;
		}
	}

	public IEnumerator playAnimation1(float time){
		float particleDuration_ = 0f;
		foreach(Transform a in particalTrans){
			a.gameObject.SetActive (true);
			// Each pass overwrites the value, so the wait uses the duration of the last listed
			// system; for example, a 2 s duration waits 2.4 s.
			particleDuration_ = a.GetComponent<ParticleSystem>().duration;
		}
		yield return new WaitForSeconds (particleDuration_*1.2f);
        if (m_parent != null) m_parent.SetActive(false);
    }

	public IEnumerator playAnimation2(float time){
		if (particalTrans_ != null) {
			ParticleSystem particle_ = particalTrans_.GetComponent<ParticleSystem> ();
			particle_.gameObject.SetActive (true);
			yield return new WaitForSeconds (time);
		}
	}
}
