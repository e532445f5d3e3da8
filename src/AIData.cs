public class AIData {
}
