// A scene handler: Scene.ChangeTo calls OnLeaveScene on the old one and OnEnterScene(param) on the new.
public interface IGameScene
{
	void OnEnterScene(object param);

	void OnLeaveScene();
}
