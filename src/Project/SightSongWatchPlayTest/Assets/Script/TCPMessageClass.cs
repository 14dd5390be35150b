/*
 * Message payload types for the TCP protocol, each implementing ISerialize. In each type, encode
 * opens MiniEncode.BeginWrite, writes the fields in a fixed order with e and returns EndWrite's
 * bytes. decode opens BeginRead on those bytes, reads the same fields in the same order with d and
 * calls EndRead. Since fields are read back purely by position, the order in encode and decode
 * must match exactly and be the same on server and client. Vector fields are nested
 * SimpleVector3Data values, written with e and read back with d<SimpleVector3Data>().
 */
using UnityEngine;
using org.ace;

/// <summary>
/// Four names sent as strings, playerDie0 to playerDie3 in that order.
/// </summary>
public class DieTipData : ISerialize
{
    public string playerDie0, playerDie1, playerDie2, playerDie3;
    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref playerDie0);
        me.d(ref playerDie1);
        me.d(ref playerDie2);
        me.d(ref playerDie3);
        me.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(playerDie0);
        me.e(playerDie1);
        me.e(playerDie2);
        me.e(playerDie3);
        byte[] res = me.EndWrite();
        return res;
    }
}

/// <summary>
/// oneLong is declared int, so the payload carries int, int, int, long in that order.
/// </summary>
public struct DoubleIntDoubleLongData:ISerialize
{
    public int oneInt, twoInt;
    public int oneLong;
    public long twoLong;
    public DoubleIntDoubleLongData(int oneInt, int twoInt, int oneLong, long twoLong)
    {
        this.oneInt = oneInt;this.twoInt = twoInt;
        this.oneLong = oneLong;this.twoLong = twoLong;
    }
    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref oneInt);
        me.d(ref twoInt);
        me.d(ref oneLong);
        me.d(ref twoLong);
        me.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(oneInt);
        me.e(twoInt);
        me.e(oneLong);
        me.e(twoLong);
        byte[] res = me.EndWrite();
        return res;
    }
}
/// <summary>
/// Spawn description of a networked object. The wire order is id, dynamicType and specificType,
/// then position, eulerAngles and scaleMultiple, then shootMeID.
/// </summary>
public struct DynamicData : ISerialize
{
    public int id;
    public int dynamicType;//物体类型  瓶子还是星星
    public int specificType;//用哪个模型 0-22
    public SimpleVector3Data position;
    public SimpleVector3Data eulerAngles;
    public SimpleVector3Data scaleMultiple;
    public int shootMeID;

    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref id);
        me.d(ref dynamicType);
        me.d(ref specificType);
        // Nested vectors are returned by d<T>() instead of filled by ref, so each is assigned
        // whole.
        position = me.d<SimpleVector3Data>();
        eulerAngles = me.d<SimpleVector3Data>();
        scaleMultiple = me.d<SimpleVector3Data>();
        me.d(ref shootMeID);
        me.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(id);
        me.e(dynamicType);
        me.e(specificType);
        me.e(position);
        me.e(eulerAngles);
        me.e(scaleMultiple);
        me.e(shootMeID);
        byte[] res = me.EndWrite();
        return res;
    }
}
/// <summary>
/// Player id, hand id and a velocity vector, in that order.
/// </summary>
public struct HandVelocityData: ISerialize
{
    public int playerID;
    public int handID;
    public SimpleVector3Data velocity;

    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref playerID);
        me.d(ref handID);
        velocity = me.d<SimpleVector3Data>();
        me.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(playerID);
        me.e(handID);
        me.e(velocity);
        byte[] res = me.EndWrite();
        return res;
    }
}

/// <summary>
/// The parameterless constructor leaves num at 0 and name null until decode fills them. The
/// two-argument constructor stores userID in num.
/// </summary>
public class IntStringData :ISerialize
{
    public int num;
    public string name;

    public IntStringData()
    {

    }
    public IntStringData(int userID, string name)
    {
        this.num = userID;
        this.name = name;
    }
    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref num);
        me.d(ref name);
        me.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(num);
        me.e(name);
        byte[] res = me.EndWrite();
        return res;
    }
}
/// <summary>
/// Name followed by a position and a rotation vector.
/// </summary>
public struct OpenPanelData : ISerialize
{
    public string name;
    public SimpleVector3Data pos;
    public SimpleVector3Data rot;

    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref name);
        pos = me.d<SimpleVector3Data>();
        rot = me.d<SimpleVector3Data>();
        me.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(name);
        me.e(pos);
        me.e(rot);
        byte[] res = me.EndWrite();
        return res;
    }

    /// <summary>
    /// Prints only name and pos; rot is left out.
    /// </summary>
    public override string ToString()
    {
       return "Name:  " + name + ";  Pos {x :" + pos.x + "  ,y:  " + pos.y + ",  z :" + pos.z + "}";
    }
}
/// <summary>
/// Two int arrays read with dia, then three single ids, then a flag. The -1 defaults hold only on
/// instances that have not been decoded, since decode overwrites them with the sent values.
/// </summary>
public class PlayerIdentifyData : ISerialize
{
    public int[] wolfsID;
    public int[] villagersID;
    public int witchsID = -1;
    public int prophetsID = -1;
    public int huntersID = -1;
    public bool killAll;

    public void decode(byte[] data)
    {
        MiniEncode ms = MiniEncode.BeginRead(data);
        wolfsID = ms.dia();
        villagersID = ms.dia();
        ms.d(ref witchsID);
        ms.d(ref prophetsID);
        ms.d(ref huntersID);
        ms.d(ref killAll);
        ms.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode ms = MiniEncode.BeginWrite();
        ms.e(wolfsID);
        ms.e(villagersID);
        ms.e(witchsID);
        ms.e(prophetsID);
        ms.e(huntersID);
        ms.e(killAll);
        byte[] res = ms.EndWrite();
        return res;
    }
}
/// <summary>
/// Three float durations sent in the order selectTime, speakRoundTime, changeSkyTime.
/// </summary>
public class ServerSetRulesData : ISerialize
{
    public float selectTime;
    public float speakRoundTime;
    public float changeSkyTime;

    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref selectTime);
        me.d(ref speakRoundTime);
        me.d(ref changeSkyTime);
        me.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(selectTime);
        me.e(speakRoundTime);
        me.e(changeSkyTime);
        byte[] res = me.EndWrite();
        return res;
    }
}

/// <summary>
/// A single float duration.
/// </summary>
public class PropData : ISerialize
{
    public float duration;

    public void decode(byte[] data)
    {
        MiniEncode ms = MiniEncode.BeginRead(data);
        ms.d(ref duration);
        ms.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode ms = MiniEncode.BeginWrite();
        ms.e(duration);
        byte[] res = ms.EndWrite();
        return res;
    }
}
/// <summary>
/// Sent by the client as SYNC_ADDPLAYER after it learns its id; receivers key
/// NetWorkManager.playersInfo by id.
/// </summary>
public struct PlayerInfoData : ISerialize
{
    public int id;
    public string playerName;

    public PlayerInfoData(int id, string playerName)
    {
        this.id = id;
        this.playerName = playerName;
    }
    public void decode(byte[] data)
    {
        MiniEncode ms = MiniEncode.BeginRead(data);
        ms.d(ref id);
        ms.d(ref playerName);
        ms.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode ms = MiniEncode.BeginWrite();
        ms.e(id);
        ms.e(playerName);
        byte[] res = ms.EndWrite();
        return res;
    }
}
/// <summary>
/// Pose of a player's hands, head and body. The constructor converts eight Vector3 values with
/// ToSimple, and the wire order is id, four positions, then four rotations in the same left, right,
/// head, actor order.
/// </summary>
public struct PlayerTransformData : ISerialize
{
    public int id;
    public SimpleVector3Data leftPos;
    public SimpleVector3Data rightPos;
    public SimpleVector3Data headPos;
    public SimpleVector3Data actorPos;
    public SimpleVector3Data leftRot;
    public SimpleVector3Data rightRot;
    public SimpleVector3Data headRot;
    public SimpleVector3Data actorRot;

    public PlayerTransformData(int id, Vector3 leftpos, Vector3 rightpos, Vector3 headpos, Vector3 actorPos, Vector3 leftrot, Vector3 rightrot, Vector3 headrot, Vector3 actorRot)
    {
        this.id = id;
        leftPos = SimpleVector3Data.ToSimple(leftpos);
        rightPos = SimpleVector3Data.ToSimple(rightpos);
        headPos = SimpleVector3Data.ToSimple(headpos);
        this.actorPos = SimpleVector3Data.ToSimple(actorPos);
        leftRot = SimpleVector3Data.ToSimple(leftrot);
        rightRot = SimpleVector3Data.ToSimple(rightrot);
        headRot = SimpleVector3Data.ToSimple(headrot);
        this.actorRot = SimpleVector3Data.ToSimple(actorRot);
    }
    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(id);
        me.e(leftPos);
        me.e(rightPos);
        me.e(headPos);
        me.e(actorPos);
        me.e(leftRot);
        me.e(rightRot);
        me.e(headRot);
        me.e(actorRot);
        byte[] res = me.EndWrite();
        return res;
    }

    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref id);
        leftPos= me.d<SimpleVector3Data>();
        rightPos= me.d<SimpleVector3Data>();
        headPos= me.d<SimpleVector3Data>();
        actorPos= me.d<SimpleVector3Data>();
        leftRot = me.d<SimpleVector3Data>();
        rightRot = me.d<SimpleVector3Data>();
        headRot = me.d<SimpleVector3Data>();
        actorRot = me.d< SimpleVector3Data>();
        me.EndRead();
        
    }
}
/// <summary>
/// Float copy of a Vector3 that implements ISerialize so it can be nested in other messages.
/// ToSimple and toVector3 convert in both directions component by component, and the wire order is
/// x, y, z.
/// </summary>
public struct SimpleVector3Data: ISerialize
{
    public float x;
    public float y;
    public float z;

    public SimpleVector3Data(float x,float y,float z)
    {
        this.x = x;this.y = y;this.z = z;
    }
    public static SimpleVector3Data ToSimple(Vector3 v)
    {
        return new SimpleVector3Data(v.x, v.y, v.z);
    }
    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(x);me.e(y);me.e(z);
        byte[] res = me.EndWrite();
        return res;
    }

    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref x);me.d(ref y);me.d(ref z);
        me.EndRead();
    }
    public Vector3 toVector3()
    {
        return new Vector3(x, y, z);
    }
}
/// <summary>
/// Four-component counterpart of SimpleVector3Data, with w written and read last.
/// </summary>
public struct SimpleVector4Data : ISerialize
{
    public float x;
    public float y;
    public float z;
    public float w;

    public SimpleVector4Data(float x, float y, float z,float w)
    {
        this.x = x; this.y = y; this.z = z;this.w = w;
    }
    public static SimpleVector4Data ToSimple(Vector4 v)
    {
        return new SimpleVector4Data(v.x, v.y, v.z,v.w);
    }
    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(x); me.e(y); me.e(z);me.e(w);
        byte[] res = me.EndWrite();
        return res;
    }

    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref x); me.d(ref y); me.d(ref z);me.d(ref w);
        me.EndRead();
    }
    public Vector4 toVector4()
    {
        return new Vector4(x,y, z,w);
    }
}
/// <summary>
/// Player id followed by a float array.
/// </summary>
public class SpeakData : ISerialize
{
    public int playerID;
    public float[] data;

    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref playerID);
        // this.data is needed because the parameter named data hides the field.
        this.data = me.dfa();
        me.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(playerID);
        me.e(data);
        byte[] res = me.EndWrite();
        return res;
    }
}

/// <summary>
/// Three ints in order oneInt, twoInt, threeInt; the parameterless constructor leaves all three at
/// 0.
/// </summary>
public class ThreeIntData : ISerialize
{
    public int oneInt;
    public int twoInt;
    public int threeInt;
    public ThreeIntData(int one, int two, int three)
    {
        oneInt = one;
        twoInt = two;
        threeInt = three;
    }
    public ThreeIntData()
    {

    }
    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref oneInt); me.d(ref twoInt); me.d(ref threeInt);
        me.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(oneInt);me.e(twoInt);me.e(threeInt);
        byte[] res = me.EndWrite();
        return res;
    }
}
/// <summary>
/// Pose message used by DynamicBase. id carries the netId, pos the position and rot the Euler
/// angles.
/// </summary>
public struct TransformData : ISerialize
{
    public int id;
    public SimpleVector3Data pos;
    public SimpleVector3Data rot;

    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref id);
        pos = me.d<SimpleVector3Data>();
        rot = me.d<SimpleVector3Data>();
        me.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(id);
        me.e(pos);
        me.e(rot);
        byte[] res = me.EndWrite();
        return res;
    }
    /// <summary>
    /// Prints id and pos only; rot is not shown.
    /// </summary>
    public override string ToString()
    {
        return "ID:  " + id + ";  Pos {x :" + pos.x + "  ,y:  " + pos.y + ",  z :" + pos.z + "}";
    }
}

/// <summary>
/// Two floats in order onefloat, twofloat.
/// </summary>
public struct TwoFloatDat :ISerialize
{
    public float onefloat;
    public float twofloat;
    public TwoFloatDat(float one,float two)
    {
        onefloat = one;
        twofloat = two;
    }
    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref onefloat);me.d(ref twofloat);
        me.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(onefloat);me.e(twofloat);
        byte[] res = me.EndWrite();
        return res;
    }
}

/// <summary>
/// Two ints; the constructor puts userID into oneInt and intNum into twoInt.
/// </summary>
public struct TwoIntData : ISerialize
{
    public int oneInt;
    public int twoInt;
    public TwoIntData(int userID,int intNum)
    {
        oneInt = userID;twoInt = intNum;
    }
    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref oneInt); me.d(ref twoInt);
        me.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(oneInt);me.e(twoInt);
        byte[] res = me.EndWrite();
        return res;
    }
}

/// <summary>
/// DynamicBase uses this for state broadcasts: oneInt holds the netId, twoInt the state value and
/// oneString the animator parameter name. The parameterless constructor leaves oneString null until
/// set or decoded.
/// </summary>
public class TwoIntStringData : ISerialize
{
    public int oneInt;
    public int twoInt;
    public string oneString;
    public TwoIntStringData(int one, int two, string three)
    {
        oneInt = one;
        twoInt = two;
        oneString = three;
    }
    public TwoIntStringData()
    {

    }
    public void decode(byte[] data)
    {
        MiniEncode me = MiniEncode.BeginRead(data);
        me.d(ref oneInt); me.d(ref twoInt);me.d(ref oneString);
        me.EndRead();
    }

    public byte[] encode()
    {
        MiniEncode me = MiniEncode.BeginWrite();
        me.e(oneInt); me.e(twoInt);me.e(oneString);
        byte[] res = me.EndWrite();
        return res;
    }
}
