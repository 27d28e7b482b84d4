/*
 * Saves and restores a Unity AudioClip for ES2: Write stores a value count, then the name, sample
 * count, channels, frequency and sample data, and Read takes them back in that order and rebuilds
 * the clip.
 */
using System;
using System.ComponentModel;
using UnityEngine;

using type = ES2_AudioClip;

[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class ES2_AudioClip : ES2Type
{
	public ES2_AudioClip() : base(typeof(AudioClip)){key = 25;}

	public override void Write(object data, ES2Writer writer)
	{
		var instance = (AudioClip)data;
		// Count of values that follow; Read loops this many times.
		writer.writer.Write((Byte)5);

		// Samples are interleaved, so 1000 samples in stereo need 2000 floats.
		var samples = new float[instance.samples*instance.channels];
		instance.GetData (samples, 0);
		
		writer.writer.Write(instance.name);
		writer.writer.Write(instance.samples);
		writer.writer.Write(instance.channels);
		writer.writer.Write(instance.frequency);
		writer.Write(samples);
	}

	public override object Read(ES2Reader reader)
	{	
		AudioClip instance = null;
		String name = String.Empty;
		Int32 samples = 0;
		Int32 channels = 0;
		Int32 frequency = 0;

		// With a count below 5 no clip is created and null is returned.
		var count = (Int32)reader.reader.ReadByte();
		for(int i = 0; i < count; i++)
		{
			switch(i)
			{
				case 0:
				name = reader.reader.ReadString();
				break;
				
				case 1:
				samples = reader.reader.ReadInt32();
				break;
				
				case 2:
				channels = reader.reader.ReadInt32();
				break;
				
				case 3:
				frequency = reader.reader.ReadInt32();
				break;
				
				case 4:
				instance = AudioClip.Create(name, samples, channels, frequency, false);
				instance.SetData(reader.ReadArray<float>(new ES2_float()), 0);
				break;
				default:
				return instance;
			}
		}
		return instance;
	}
}
