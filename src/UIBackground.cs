/*
 * Animates a four-layer parallax background that drifts from side to side. Start finds the layers
 * by scene object name and loads each layer's texture from Resources under WorldName plus
 * "/Background/UD/". It records where layers 1 to 3 start as their centres and aims them to the
 * right. Update smooth-damps those three layers toward their targets. When layer 3 arrives, all
 * targets flip to the other side of centre. Layer 0 only gets its texture and never moves.
 */
using UnityEngine;

public sealed class UIBackground : MonoBehaviour
{
	//Specify how far off-screen to move each layer.
	private const float overflow1 = 0.04f;
	/// <summary>
	/// Front layers swing farther: 0.04, 0.08 and 0.16, each twice the one behind it.
	/// </summary>
	private const float overflow2 = 0.08f;
	private const float overflow3 = 0.16f;
	//Controls the speed. Smaller = faster.
	private const float smoothTime = 3f;
	
	public string WorldName;
	
	//Layers
	private GameObject Layer0;
	private GameObject Layer1;
	private GameObject Layer2;
	private GameObject Layer3;
	//Vars for smooth damp animation
	private Vector3 velocity1 = Vector3.zero;
	private Vector3 velocity2 = Vector3.zero;
	private Vector3 velocity3 = Vector3.zero;
	private Vector3 target1;
	private Vector3 target2;
	private Vector3 target3;
	private Vector3 center1;
	private Vector3 center2;
	private Vector3 center3;
	private float direction = 1;
	private bool moving1;
	private bool moving2;
	private bool moving3;
	//Keep references to the loaded textures.
	private Texture2D texture0;
	private Texture2D texture1;
	private Texture2D texture2;
	private Texture2D texture3;
	
	private void Start()
	{
		//Find the layers
		Layer0 = GameObject.Find("0_Sky");
		Layer1 = GameObject.Find("1_Back");
		Layer2 = GameObject.Find("2_Middle");
		Layer3 = GameObject.Find("3_Front");
		
		//Assign the materials to each layer (mesh renderer)
		string path = WorldName + "/Background/UD/";
		texture0 = Resources.Load<Texture2D>(path + "Layer0"); 
		// Setting sharedMaterial changes the material for every renderer that shares it, not just
		// this layer.
		Layer0.renderer.sharedMaterial.SetTexture("_MainTex", texture0);
		texture1 = Resources.Load<Texture2D>(path + "Layer1");
		Layer1.renderer.sharedMaterial.SetTexture("_MainTex", texture1);
		texture2 = Resources.Load<Texture2D>(path + "Layer2");
		Layer2.renderer.sharedMaterial.SetTexture("_MainTex", texture2);
		texture3 = Resources.Load<Texture2D>(path + "Layer3");
		Layer3.renderer.sharedMaterial.SetTexture("_MainTex", texture3);
		
		velocity1 = Vector3.zero;
		velocity2 = Vector3.zero;
		velocity3 = Vector3.zero;
		center1 = Layer1.transform.position;
		center2 = Layer2.transform.position;
		center3 = Layer3.transform.position;
		target1 = center1;
		target2 = center2;
		target3 = center3;
		// With direction 1, layer 3 first heads to centre.x + 0.16.
		direction = 1;
		target1.x += direction * overflow1;
		target2.x += direction * overflow2;
		target3.x += direction * overflow3;
		
		moving1 = true;
		moving2 = true;
		moving3 = true;
	}
	
	private void Update()
	{
		//Adjust the position of each layer individually, since they have different parallax speeds.
		if( moving1 )
		{
			Layer1.transform.position = Vector3.SmoothDamp(Layer1.transform.position, target1, ref velocity1, smoothTime);
		}
		if( moving2 )
		{
			Layer2.transform.position = Vector3.SmoothDamp(Layer2.transform.position, target2, ref velocity2, smoothTime);
		}
		if( moving3 )
		{
			Layer3.transform.position = Vector3.SmoothDamp(Layer3.transform.position, target3, ref velocity3, smoothTime);
		}
		
		// A squared distance of 0.001 means the layer is within about 0.032 units of its target.
		if( (target1 - Layer1.transform.position).sqrMagnitude <= 0.001f )
		{
			moving1 = false;
		}
		if( (target2 - Layer2.transform.position).sqrMagnitude <= 0.001f )
		{
			moving2 = false;
		}
		if( (target3 - Layer3.transform.position).sqrMagnitude <= 0.001f )
		{
			moving3 = false;
		}
		
		//Set the next parallax, and start animating again
		if( !moving3 )
		{
			direction = -direction;
			target1.x = center1.x + (direction * overflow1);
			target2.x = center2.x + (direction * overflow2);
			target3.x = center3.x + (direction * overflow3);
			moving1 = true;
			moving2 = true;
			moving3 = true;
		}
	}
	
	private void OnDestroy()
	{
	}
	
}
