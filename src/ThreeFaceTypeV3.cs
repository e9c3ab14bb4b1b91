/*
 * Wraps a face type word as a bitmask and gives a setter and a test for each flag: quad, material,
 * face-vertex UV, face normal, face-vertex normal, face color and face-vertex color. Each setter
 * changes only its own bit, so flags can be combined in any order, and readFace uses the tests to
 * decide which words follow the type word.
 */
using UnityEngine;

public class ThreeFaceTypeV3
{
    /// <summary>
    /// Example: type word 0x2B = 1+2+8+32 marks a quad with material, vertex UVs and vertex
    /// normals, so readFace consumes 1+4+1+4·noUvs+4 words.
    /// </summary>
    static uint MASK_QUAD = 0x01;   // 1
    static uint MASK_MATERIAL = 0x02;   // 2
    static uint MASK_FACE_VERTEX_UV = 0x08; // 8
    static uint MASK_FACE_NORMAL = 0x10;    // 16
    static uint MASK_FACE_VERTEX_NORMAL = 0x20; // 32
    static uint MASK_FACE_COLOR = 0x40; // 64
    static uint MASK_FACE_VERTEX_COLOR = 0x80;  // 128

    /// <summary>
    /// Raw type word from the constructor. getTypeByte returns it with any setter changes applied.
    /// </summary>
    uint mFaceType;

    /**
	  * 构造方法
	  */
    public ThreeFaceTypeV3(uint typeByte)
    {
        this.mFaceType = typeByte;
    }

    /**
     * 返回位掩码
     */
    public uint getTypeByte()
    {
        return mFaceType;
    }

    /**
	  * 设置Bit
	  */
    private void setTypeBit(uint mask, bool set)
    {
        if (set)
        {
            mFaceType |= mask;
        }
        else
        {
            // Clears only this bit, because ~mask has every other bit set and the AND keeps them.
            mFaceType &= ~mask;
        }
    }

    /**
	  * 判断Bit是否存在
	  */
    private bool isTypeBitSet(uint mask)
    {
        // True when any bit of mask is set. Each mask defined here has a single bit.
        return (mFaceType & mask) != 0;
    }

    /**
	  * 设置是否是一个四边形（有四个顶点）
	  */
    public void setIsQuad(bool set)
    {
        setTypeBit(MASK_QUAD, set);
    }

    /**
	  * 是否是一个四边形
	  */
    public bool isQuad()
    {
        return isTypeBitSet(MASK_QUAD);
    }

    /**
	  * 设置是否有material（材质）
	  */
    public void setHasMaterial(bool set)
    {
        setTypeBit(MASK_MATERIAL, set);
    }

    /**
	  * 是否有material（材质）
	  */
    public bool hasMaterial()
    {
        return isTypeBitSet(MASK_MATERIAL);
    }

    /**
	  * 是否有FaceVertexUv
	  */
    public void setHasFaceVertexUv(bool set)
    {
        setTypeBit(MASK_FACE_VERTEX_UV, set);
    }

    /**
	  * 是否有FaceVertexUv
	  */
    public bool hasFaceVertexUv()
    {
        return isTypeBitSet(MASK_FACE_VERTEX_UV);
    }

    /**
	  * 是否存在face normal
	  */
    public void setHasFaceNormal(bool set)
    {
        setTypeBit(MASK_FACE_NORMAL, set);
    }

    /**
	  * 是否存在face normal
	  */
    public bool hasFaceNormal()
    {
        return isTypeBitSet(MASK_FACE_NORMAL);
    }

    /**
	  * 是否存在face vertex normal
	  */
    public void setHasFaceVertexNormal(bool set)
    {
        setTypeBit(MASK_FACE_VERTEX_NORMAL, set);
    }

    /**
	  * 是否存在face vertex normal
	  */
    public bool hasFaceVertexNormal()
    {
        return isTypeBitSet(MASK_FACE_VERTEX_NORMAL);
    }

    /**
	  * 是否存在face color
	  */
    public void setHasFaceColor(bool set)
    {
        setTypeBit(MASK_FACE_COLOR, set);
    }

    /**
	  * 是否存在face color
	  */
    public bool hasFaceColor()
    {
        return isTypeBitSet(MASK_FACE_COLOR);
    }

    /**
	  * 是否存在face vertex color
	  */
    public void setHasFaceVertexColor(bool set)
    {
        setTypeBit(MASK_FACE_VERTEX_COLOR, set);
    }

    /**
	  * 是否存在face vertex color
	  */
    public bool hasFaceVertexColor()
    {
        return isTypeBitSet(MASK_FACE_VERTEX_COLOR);
    }
}
