/*
 * Holds one high-score record: a player's name, the score reached and the level.
 */
namespace Bounce {
    class ScoreEntry {
        public string name;
        public int score;
        public int level;
        public ScoreEntry(string name, int score, int level) {
            this.name = name;
            this.score = score;
            this.level = level;
        }
    }
}
