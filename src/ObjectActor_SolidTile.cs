/*
 * A 48 by 48 actor whose body uses the Collision type, so it blocks movement like a solid tile.
 */
using OgmoXNA;
using Microsoft.Xna.Framework;

namespace ProjectCrimsonNinja
{
    class ObjectActor_SolidTile : BaseActor
    {

        public ObjectActor_SolidTile(Level level, Vector2 position, OgmoObject objectData)
            : base(level, 48, 48, position, objectData)
        {
            body.CollisionNumber = CollisionBody.CollisionType.Collision;
        }


        public override void Initialize()
        {
            base.Initialize();
        }

    }
}
