using UnityEngine;
using Xunit;

public class EnemySelectionCameraTests : GameTest {

    [Fact]
    public void TheIdleSwayMovesTheCameraEachFrameFromItsPlaceUntilReset() {
        StartAtLeagueMenu();
        Tap("Tournament1");
        RunUntilState(GameManager.State.ENEMY_SELECT);
        EnemySelectionCamera camera = Find<EnemySelectionCamera>("EnemyCamera");
        CameraController controller = Find<CameraController>("EnemyCamera");

        // Over more than a period the offset swings to the sway's amplitude, 0.05, and no further:
        // each frame's offset is the sway alone, not added to the frames before.
        float widest = 0f;
        for (int i = 0; i < 200; i++) {
            Frames(1);
            widest = Mathf.Max(widest, Mathf.Abs(controller.LocalTransform.Position.x));
            Assert.Equal(controller.LocalTransform.Position, camera.transform.localPosition);
        }
        Assert.InRange(widest, 0.045f, 0.0501f);

        camera.Reset(controller);
        Assert.Equal(Vector3.zero, controller.LocalTransform.Position);
        Frames(5);
        Assert.Equal(Vector3.zero, controller.LocalTransform.Position);
    }
}
