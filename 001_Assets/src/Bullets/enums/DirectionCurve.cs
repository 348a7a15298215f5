/*
 * Describes a timeline of target angles and computes one rotation step toward the angle of the
 * active key. DirectionCurve writes rotationSpeed, rotationType, the directions and loop to a
 * NetStream, and FlatDirectionCurve reads them back in that order, each key through
 * TimeLineDirection's stream constructor.
 */
using System;
using UnityEngine;
using WimpNet;

public interface IDirectionCurve
{
    DirectionCurve.TimeLineDirection[] directions { get; }
    Single rotationSpeed { get; }
    DirectionCurve.RotationType rotationType { get; }
    Boolean loop { get; }

}

public class DirectionCurve : ScriptableObject,IDirectionCurve
{
	[Serializable]
	public class TimeLineDirection
	{
		public Single time;
		[FloatAngular(Mathf.PI / 2, 12)]
		public Single angular;
		public Single angularSpeed;

        public TimeLineDirection() { }
		/// <summary>
		/// Reads the three fields in the same order Write emits them.
		/// </summary>
		public TimeLineDirection(NetStream stream)
		{
			time = stream.ReadFloat();
			angular = stream.ReadFloat();
			angularSpeed = stream.ReadFloat();
		}

		public void Write(NetStream stream)
		{
			stream.WriteFloat(time);
			stream.WriteFloat(angular);
			stream.WriteFloat(angularSpeed);
		}

	}
    public DirectionCurve.TimeLineDirection[] directions;
    DirectionCurve.TimeLineDirection[] IDirectionCurve.directions
    {
        get { return directions; }
    }
    public Single rotationSpeed;
    Single IDirectionCurve.rotationSpeed
    {
        get { return rotationSpeed; }
    }
    public RotationType rotationType;
    RotationType IDirectionCurve.rotationType
    {
        get { return rotationType; }
    }
    public Boolean loop;
    Boolean IDirectionCurve.loop
    {
        get { return loop; }
    }
	public enum RotationType
	{
		Lerp,
		MoveTowards
	}

    public WaveCurve curve;

	public  void Write(NetStream stream)
	{
		stream.WriteFloat(rotationSpeed);
		stream.WriteInt((int)rotationType);

		stream.WriteTab(
			(s, x) => x.Write(s),
			directions);
		stream.WriteBool(loop);
	}
	
	static Action<NetStream, TimeLineDirection> rl;

    /// <summary>
    /// Keys must be sorted by time: the loop keeps the last key whose time is below time *
    /// baseSpeed, wrapped modulo the last key's time when loop is set, and stops at the first later
    /// key. At least one key is required.
    /// </summary>
    public static float getAngular(IDirectionCurve curve,float curAngular, float time, float dt, float baseSpeed,bool isFirstPhase)
    {
        float futurAngular = 0;
        int startTime = 0;
        for (int i = 0; i < curve.directions.Length; ++i)
        {
            if (curve.directions[i].time < (curve.loop ? ((time * baseSpeed) % curve.directions[curve.directions.Length - 1].time) : (time * baseSpeed)))
            {
                futurAngular = curve.directions[i].angular;
                startTime = i;
            }
            else
                break;

        }

        // startTime stays 0 when no key or only the first key has passed; during the first phase
        // the first key's angle is returned directly instead of rotating toward it.
        if (startTime == 0 && isFirstPhase)
        {
            return curve.directions[0].angular;
        }


		// Adds the whole turns contained in curAngular, truncated toward zero, to the target
		// before the wrap checks and subtracts them again afterwards.
		int nturne = ((int)(curAngular / (Mathf.PI * 2)));
		futurAngular += nturne * Mathf.PI * 2;



        float MAX_ROT = Mathf.PI / 2; ;
        float MIN_ROT = - Mathf.PI * 3/2;

        float __curAngular = ((curAngular % (Mathf.PI * 2))); // verif passage pas 0
        // Brings the current angle into [-3π/2, π/2].
        __curAngular =__curAngular + ((__curAngular) > MAX_ROT ? - Mathf.PI * 2 : (__curAngular) < MIN_ROT ? Mathf.PI * 2 : 0);

        float __futurAngular = (futurAngular % (Mathf.PI * 2));
        // Moves the target by a full turn when that makes the rotation shorter: with current 0.1
        // and target -3.1, the target becomes about 3.18, a turn of 3.08 instead of 3.2.
        if ((__curAngular) <= MAX_ROT && (__curAngular) >= -MAX_ROT && __futurAngular >= MIN_ROT && __futurAngular <= (__curAngular - Mathf.PI)) futurAngular += Mathf.PI * 2;
        else if ((__curAngular) >= MIN_ROT && (__curAngular) <= -MAX_ROT && __futurAngular <= MAX_ROT && __futurAngular >= (__curAngular + Mathf.PI)) futurAngular -= Mathf.PI * 2;



        futurAngular -= nturne * Mathf.PI * 2;
        switch (curve.rotationType)
        {
            case DirectionCurve.RotationType.Lerp:
                 // The step starts from the wrapped current angle, so whole turns in curAngular
                 // are not carried into the result. angularSpeed / baseSpeed divides dt: dt 0.02,
                 // angularSpeed 0.5 and baseSpeed 1 give a Lerp factor, or a MoveTowards step, of
                 // 0.04.
                 return Mathf.Lerp(__curAngular, futurAngular, dt / (curve.directions[startTime].angularSpeed / baseSpeed));
            case DirectionCurve.RotationType.MoveTowards:
                 return Mathf.MoveTowards(__curAngular, futurAngular, dt /( curve.directions[startTime].angularSpeed / baseSpeed));
            default:
                return Mathf.Lerp(__curAngular, futurAngular, dt /( curve.directions[startTime].angularSpeed/baseSpeed));
        }
    }
}

public class FlatDirectionCurve : IDirectionCurve
{
    public FlatDirectionCurve(NetStream stream)
    {
        rotationSpeed = stream.ReadFloat();
        rotationType = (DirectionCurve.RotationType)stream.ReadInt();

        directions = stream.ReadTab(ReadDirection);
        loop = stream.ReadBool();
    }


    public DirectionCurve.TimeLineDirection[] directions { get; set; }


    private DirectionCurve.TimeLineDirection ReadDirection(NetStream stream)
    {
        return new DirectionCurve.TimeLineDirection(stream);
    }


    public Single rotationSpeed { get; set; }


    public DirectionCurve.RotationType rotationType { get; set; }


    public Boolean loop { get; set; }
}
