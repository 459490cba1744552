using UnityEngine;
using System;
using System.Linq;

// Plays the level from standard input. Each line: an optional frame count (1 if none), then the keys held
// for those frames by KeyCode name; an empty line holds none, and a '#' starts a comment. A frame is 1/30 s.
public static class Program {
    public static void Main() {
        Level.Build();
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null) {
            string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int frames;
            if (words.Length > 0 && int.TryParse(words[0], out frames)) {
                words = words.Skip(1).ToArray();
            } else {
                frames = 1;
            }
            KeyCode[] keys = words.Select(word => Enum.Parse<KeyCode>(word, true)).ToArray();
            for (int i = 0; i < frames && !Host.quit; i++) {
                Host.Frame(1 / 30f, keys);
            }
            Console.WriteLine($"t={Time.time:F2} gruv={Gruv.instance.transform.position} cube={CubeMap.instance.transform.rotation.eulerAngles}");
        }
    }
}
