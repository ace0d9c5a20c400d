/*
 * Builds the thirty level scenes and the level descriptions the settings use. Of maps a level
 * number to its variant by level modulo 8, so the eight variants repeat: levels 5, 13, 21 and 29
 * are TwoBalls. Register creates the Ball and Shadow prefabs once and registers one builder per
 * level; each builder lays out the same board, balls, holes and fall catchers, then adds its
 * variant's parts and sets LevelMain's flags the same way Descriptions sets them. HoleSides holds
 * a ball that sinks into a resting hole inside the hole's rim.
 */
using System.Collections.Generic;
using UnityEngine;
using static Example.Scenes;

namespace Example
{
    /// <summary>
    /// The level scenes Level0 to Level29, made by one builder. Every level has a board with the
    /// ball at its centre, the win hole at z +3 (tilt 0.3 0), a hole behind a checkpoint at z -3
    /// (tilt -0.3 0), a hole without a checkpoint at x +3 (tilt 0 -0.3), the open edge at x -4
    /// (tilt 0 0.3), and one mechanic by its variant (level number modulo 8). The two-ball levels
    /// have a resting hole in front of each ball and the win hole between them.
    /// </summary>
    public static class Levels
    {
        /// <summary>
        /// Scene names and descriptions both run from Level0 to Level29.
        /// </summary>
        public const int Count = 30;
        /// <summary>
        /// The order matters, since Of casts level % 8 straight to this enum.
        /// </summary>
        public enum Variant { Basic, Bolts, Keys, Ice, ArrowGate, TwoBalls, Gems, FlashLight }

        /// <summary>
        /// Level 10 gives 10 % 8 = 2, Keys; level 22 gives 6, Gems.
        /// </summary>
        public static Variant Of(int level) { return (Variant)(level % 8); }

        public static SettingsManager.LevelDescription[] Descriptions()
        {
            // Each levelName is the same "Level" + i name that Register gives the scene.
            var list = new SettingsManager.LevelDescription[Count];
            for (int i = 0; i < Count; i++)
                list[i] = new SettingsManager.LevelDescription
                {
                    number = i,
                    levelName = "Level" + i,
                    seconds = new[] { 10, 5 },
                    bolts = Of(i) == Variant.Bolts,
                    keys = Of(i) == Variant.Keys,
                    gems = Of(i) == Variant.Gems,
                    flashLight = Of(i) == Variant.FlashLight,
                };
            return list;
        }

        public static void Register()
        {
            var ball = Prefab("Ball");
            ball.AddComponent<Rigidbody>();
            // Radius 0.25 matches the spawn height of 0.25 in Build, so a ball starts resting on
            // the ground's top face at y 0.
            ball.AddComponent<SphereCollider>().radius = 0.25f;
            ball.AddComponent<BallSound>();
            var shadow = Prefab("Shadow");
            for (int i = 0; i < Count; i++)
            {
                // The loop variable is copied so each builder keeps its own index instead of
                // sharing the loop's one variable.
                int level = i;
                Engine.RegisterScene("Level" + level, () => Build(level, ball, shadow));
            }
        }

        /// <summary>
        /// Places the object at pos relative to parent, gives it a box collider with the given size
        /// and trigger flag, then adds and returns the script T on that object.
        /// </summary>
        static T Box<T>(string name, Transform parent, Vector3 pos, Vector3 size, bool trigger) where T : MonoBehaviour
        {
            var go = Obj(name, parent, pos.x, pos.y, pos.z);
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return go.AddComponent<T>();
        }

        static readonly Vector3 HoleSize = new Vector3(0.6f, 0.5f, 0.6f);

        static void Build(int index, GameObject ballPrefab, GameObject shadowPrefab)
        {
            var v = Of(index);
            Obj("GameCamera", null, 0, 10, 0);
            var level = Obj("Level").AddComponent<LevelMain>();
            var root = level.transform;
            level.bolts = v == Variant.Bolts;
            level.keys = v == Variant.Keys;
            level.gems = v == Variant.Gems;
            level.flashLight = v == Variant.FlashLight;
            level._kugelPrefab = ballPrefab;
            level._shadowPrefab = shadowPrefab;

            var board = Obj("Board", root).transform;
            // Everything built under Board sits under _physicsTransform; Bottom, FellDown and the
            // bolt, key and gem roots hang under the level root instead.
            level._physicsTransform = board;
            var ground = Obj("Ground", board).AddComponent<BoxCollider>();
            // An 8 by 8 box centred 0.25 below the board: its top face is at y 0 and its edges at
            // ±4 in x and z.
            ground.size = new Vector3(8, 0.5f, 8);
            ground.center = new Vector3(0, -0.25f, 0);
            level._myGrounds = new Collider[] { ground };

            var holder = Obj("Balls", board).transform;
            var balls = new List<GameObject>();
            // Two-ball levels place balls at x -1 and 1, the others one at the centre; names come
            // from the count before each add, Ball0 then Ball1.
            foreach (float x in v == Variant.TwoBalls ? new[] { -1f, 1f } : new[] { 0f })
                balls.Add(Obj("Ball" + balls.Count, holder, x, 0.25f, 0));
            level.kugelGOs = balls.ToArray();
            level.ballsForWin = balls.Count;

            // Both catchers are 30 by 30, so a ball leaving the board anywhere meets FellDown
            // first, spanning y -1.0 to -0.6, and then Bottom, spanning -3.25 to -2.75.
            Box<Game_BottomCollider>("Bottom", root, new Vector3(0, -3, 0), new Vector3(30, 0.5f, 30), true);
            Box<Game_FellDown>("FellDown", root, new Vector3(0, -0.8f, 0), new Vector3(30, 0.4f, 30), true);
            // Both ordinary holes carry the Deactivator tag; the win hole does not.
            Box<Game_HoleCollider>("Hole", board, new Vector3(0, 0.25f, -3), HoleSize, true).gameObject.tag = "Deactivator";
            Box<Game_HoleCollider>("Hole2", board, new Vector3(3, 0.25f, 0), HoleSize, true).gameObject.tag = "Deactivator";
            // At z -1.5 the checkpoint lies between the start and the hole at z -3, so a ball
            // tilted that way passes it first; the hole at x 3 has none on the way.
            var checkpoint = Box<LastGoodPosition>("Checkpoint", board, new Vector3(0, 0.25f, -1.5f), new Vector3(1, 0.5f, 1), true);
            checkpoint.gameObject.AddComponent<MeshRenderer>();
            Box<Game_WinHoleCollider>("WinHole", board, new Vector3(0, 0.25f, 3), HoleSize, true);
            Box<Game_TargetCollider>("Target", board, new Vector3(0, -1.5f, 3), new Vector3(1, 0.5f, 1), true);

            switch (v)
            {
                case Variant.Bolts:
                    // A 2-wide bar at z 1.5 across the way from the start to the win hole; its
                    // parent gets BoltRoot.
                    var bolt = Box<Bolt>("Bolt", Obj("BoltRoot", root).transform, new Vector3(0, 0.25f, 1.5f), new Vector3(2, 0.5f, 0.3f), true);
                    bolt.gameObject.AddComponent<MeshRenderer>();
                    bolt.interval = 50;
                    bolt.startZero = true;
                    bolt.transform.parent.gameObject.AddComponent<BoltRoot>();
                    break;
                case Variant.Keys:
                    var lockObject = Obj("Lock", Obj("keyRoot", root).transform);
                    var lockBody = Obj("LockBody", lockObject.transform, 0, 0.25f, 2.5f);
                    var lockCollider = lockBody.AddComponent<BoxCollider>();
                    lockCollider.size = new Vector3(2, 0.5f, 0.3f);
                    // The Lock gets the body's collider, which Host reads for closed or open, and
                    // a TweenScale toward zero; the keys at z 1 and 2 sit between the start and
                    // the body at z 2.5.
                    var theLock = lockObject.AddComponent<Lock>();
                    theLock._coll = lockCollider;
                    theLock._tween = lockBody.AddComponent<TweenScale>();
                    theLock._tween.to = Vector3.zero;
                    for (int k = 1; k <= 2; k++)
                        Box<KeyCollision>("Key" + k, lockObject.transform, new Vector3(0, 0.25f, k), new Vector3(0.5f, 0.5f, 0.5f), true).gameObject.AddComponent<TweenScale>();
                    break;
                case Variant.Ice:
                    // The strip spans the board's full 8-unit width from z 0.8 to 1.8, so any
                    // route on the board to the win hole crosses it.
                    Box<IceCollision>("Ice", board, new Vector3(0, 0.25f, 1.3f), new Vector3(8, 0.5f, 1f), true);
                    break;
                case Variant.ArrowGate:
                    // ArrowIn is a trigger at z 1 and ArrowOut a solid box at z 1.5; each is
                    // handed the other's collider.
                    var arrowIn = Box<ArrowIn>("ArrowIn", board, new Vector3(0, 0.25f, 1), new Vector3(2, 0.5f, 0.4f), true);
                    var arrowOut = Box<ArrowOut>("ArrowOut", board, new Vector3(0, 0.25f, 1.5f), new Vector3(2, 0.5f, 0.4f), false);
                    arrowIn.otherCollider = arrowOut.collider;
                    arrowOut.otherCollider = arrowIn.collider;
                    break;
                case Variant.TwoBalls:
                    foreach (float x in new[] { -1f, 1f })
                    {
                        // One resting hole at x ±1, z 3, straight ahead of each ball, with the win
                        // hole at x 0 between them.
                        var hole = Box<RestingHole>(x < 0 ? "RestingHoleLeft" : "RestingHoleRight", board, new Vector3(x, 0.25f, 3), new Vector3(0.2f, 0.5f, 0.2f), true);
                        // The bottom sits 0.55 below the hole's centre at y 0.25, so its top face
                        // is at y -0.2; it is handed to the hole as _myRB.
                        var bottom = Obj("HoleBottom", hole.transform, 0, -0.55f, 0).AddComponent<BoxCollider>();
                        bottom.size = new Vector3(0.8f, 0.2f, 0.8f);
                        hole._myRB = bottom;
                        hole.gameObject.AddComponent<HoleSides>();
                    }
                    break;
                case Variant.Gems:
                    var gems = Obj("Gems", root);
                    gems.AddComponent<DiamondRoot>();
                    // Gem1 at (0, 1) and Gem2 at (1, 2) are the DiamondRoot's direct children,
                    // which Host lists as shown or taken.
                    Obj("Gem1", gems.transform, 0, 0.25f, 1).AddComponent<MeshRenderer>();
                    Obj("Gem2", gems.transform, 1, 0.25f, 2).AddComponent<MeshRenderer>();
                    break;
            }
        }

        /// <summary>
        /// The sides of a resting hole. The physics stand-in has no walls, so this keeps a ball that
        /// has dropped below the ground within the hole's rim, as the sides of a hole would.
        /// </summary>
        class HoleSides : MonoBehaviour
        {
            /// <summary>
            /// Half-width of the square, in x and z around the hole's centre, that a sunken ball's
            /// centre is held in.
            /// </summary>
            const float Rim = 0.25f;

            void OnTriggerStay(Collider ball)
            {
                var offset = ball.rigidbody.position - transform.position;
                // Only a ball whose centre is below the hole's centre is held; one still above it
                // is untouched.
                if (offset.y >= 0)
                    return;
                // Offsets beyond the rim are clamped, and on a clamped axis velocity pointing
                // further out is removed: offset x 0.4 with velocity x 2 becomes 0.25 and 0, while
                // velocity x -1 back toward the centre is kept.
                float x = Mathf.Clamp(offset.x, -Rim, Rim), z = Mathf.Clamp(offset.z, -Rim, Rim);
                var velocity = ball.rigidbody.velocity;
                if (x != offset.x && velocity.x * offset.x > 0) velocity.x = 0;
                if (z != offset.z && velocity.z * offset.z > 0) velocity.z = 0;
                // Height is kept; only x and z are moved.
                ball.rigidbody.position = transform.position + new Vector3(x, offset.y, z);
                ball.rigidbody.velocity = velocity;
            }
        }
    }
}
