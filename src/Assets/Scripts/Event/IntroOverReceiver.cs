/// <summary>
/// When its event fires, tells Gruv that the intro is over.
/// </summary>
public class IntroOverReceiver : EventReceiver {
    protected override void OnTrigger() {
        Gruv.SetIntroOver();
    }
}
