/*
 * A fire trail attached to a ball. Start gives the ball the fire or golden-fire material. Each
 * frame pushes the ball down, eases its mass toward 0.2, raises the shader's "_Blend" value and
 * follows the ball's position. Once the ball is gone, it stops emitting, clears the screen fader
 * and spawns an explosion that lasts four seconds. It then removes itself after one second.
 */
using UnityEngine;

public class IFollowYou : MonoBehaviour
{
    public Transform target;
    public GameObject theExplosion;
    public Material fireMat;
	public Material goldFireMat;
    float blendAmount;

    void Start()
    {
        target.renderer.material = target.GetComponent<Ball>().isGolden ? goldFireMat : fireMat;
    }
	
	void Update () {
        // A destroyed ball's Transform compares equal to null.
        if (target == null)
        {
            particleEmitter.emit = false;
			particleSystem.Stop();

            GameObject.FindGameObjectWithTag("GameController").GetComponent<Game>().faderDest = new Color(0, 0, 0, 0);
			Destroy(gameObject, 1f);
            GameObject e = (GameObject)Instantiate(theExplosion, transform.position, Quaternion.identity);
            Destroy(e, 4f);
            Destroy(this);
        }
        else
        {
            target.rigidbody.AddForce(0, -20 * Time.deltaTime, 0);
			// With a 0.3 factor the mass drifts slowly, covering about 26% of the gap per second
			// at steady frame rates.
			target.rigidbody.mass = Mathf.Lerp(target.rigidbody.mass, 0.2f, Time.deltaTime * 0.3f);

			target.renderer.material.SetFloat("_Blend", blendAmount += Time.deltaTime);

            transform.position = target.position;
        }
	}
	
	void OnGUI () {
	
	}
}
