using UnityEngine;

/// <summary>
/// Singleton that places block prefabs on the generated track, centred in their lane.
/// </summary>
public sealed class ObstacleFactory {
	private const string prefix = "prefabs/";

	private static readonly ObstacleFactory instance = new ObstacleFactory();
	public static ObstacleFactory Instance {
		get { return instance; }
	}

	private ObstacleFactory() {
	}

	/// <summary>
	/// Stands the prefab on the track line bufferPos, in the middle of lane (lane + 0.5) / num_lanes of the
	/// width, facing along the track. The Obstacle is listed in TrackGenerator._obstacles.
	/// </summary>
	public GameObject Create(int bufferPos, string prefabName, int lane) {
		float xPos = (lane + 0.5f) / URConfig.instance().num_lanes;
		TrackGenerator tg = TrackGenerator.instance();
		GameObject go = (GameObject)Object.Instantiate(Resources.Load(prefix + prefabName));
		go.transform.position = tg.getPosAt(bufferPos, xPos);
		go.transform.rotation = Quaternion.LookRotation(tg.getForwardAt(bufferPos, xPos), tg.getNormalAt(bufferPos, xPos));

		Obstacle obstacle = go.GetComponent<Obstacle>();
		obstacle.index = bufferPos;
		obstacle.setVolume(URConfig.instance().effect_volume);
		TrackGenerator._obstacles.Add(obstacle);
		return go;
	}
}
