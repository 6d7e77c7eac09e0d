/*
 * Contract for an audio service that loads sound effects, music and songs from a ContentManager
 * under a name. It then plays, stops, pauses and adjusts volume by that name.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;


namespace LionOfNemea.Core.Interfaces
{
    public interface ISoundManager
    {
        event EventHandler<SoundManagerLoadingArgs> OnLoading;

        bool SoundOn { set; get; }
        bool MusicOn { set; get; }
        bool UserRequest { get; }

        void LoadSound(ContentManager content, string name);
        void LoadSoundAs(ContentManager content, string name, string newName);
        void LoadMusic(ContentManager content, string name);
        void LoadMusic(ContentManager content, string source, string name);
        void LoadSong(ContentManager content, string name);

        void RemoveSound(string name);
        void RemoveMusic(string name);
        void RemoveSong(string name);

        /// <summary>
        /// Plays with a loop flag and an optional volume; the PlaySoundNew overloads take no loop
        /// flag.
        /// </summary>
        void PlaySound(string name, bool loop);
        void PlaySoundNew(string name);
        void PlaySoundNew(string name, float volume);
        void PlaySound(string name, bool loop, float volume);
        void StopSound(string name);

        void PlayMusic(string name, bool loop);
        void PlayMusic(string name, bool loop, float volume);
        void PlaySong(string name, bool loop, float volume);
        /// <summary>
        /// The music loop calls below take no name, so the implementation keeps track of which
        /// music is looping.
        /// </summary>
        void PlayMusicLoop(string name);

        void PauseMusicLoop();
        void ResumeMusicLoop();
        void StopMusicLoop();
        void StopSong();

        void AdjustMusicVolume(string name, float volume);
        void AdjustSongVolume(float volume);
        

        void PlayMusicNew(string name);

        void StopMusic(string name);
        void PauseMusic(string name);
        void ResumeMusic(string name);

        /// <summary>
        /// Song pause and resume take no name, like StopSong and AdjustSongVolume, so the
        /// implementation tracks the current song.
        /// </summary>
        void PauseSong();
        void ResumeSong();

        void UpdateSoundObjects(GameTime gameTime);
    }
}
