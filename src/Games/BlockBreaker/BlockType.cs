/*
 * Kinds of block in BlockBreaker; NormalBlock is the default, zero value.
 */
namespace Games.BlockBreaker
{
    public enum BlockType
    {
        NormalBlock, ExplosiveBlock, BallBlock, SingleArmoredBlock, DoubleArmoredBlock
    }
}
