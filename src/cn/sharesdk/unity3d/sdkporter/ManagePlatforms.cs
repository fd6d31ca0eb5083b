/*
 * Component whose Start is empty, so attaching it adds no behaviour.
 */
using UnityEngine;
using cn.sharesdk.unity3d;

namespace cn.sharesdk.unity3d.sdkporter
{
	public class ManagePlatforms : MonoBehaviour
	{

		// Use this for initialization
		void Start () {

		}
	}
}
