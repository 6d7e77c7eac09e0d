/*
 * Keeps the game's audio in separate tables for sound effects, music effects and songs, all
 * guarded by one lock, the sounds table, so that loading, playing and removing may come from
 * different threads. Assets are loaded once through a ContentManager and announced by OnLoading,
 * then played by name. Play reuses a single SoundEffectInstance per name and restarts it, while
 * songs go to the shared MediaPlayer. The on/off switches are read from the player's account when
 * the manager is built and written back on each change. A background loop is remembered by name,
 * and UpdateSoundObjects, called each frame, replays it when music is on, it is not paused, and it
 * has stopped.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Logic;

namespace LionOfNemea.Core.Widgets
{
    /// <summary>
    /// Plays the game's sounds by name. An asset loaded from "Path/To/name" plays as "name"
    /// unless it is loaded under another name. Sounds are SoundEffects: PlaySoundNew overlaps,
    /// PlaySound keeps one instance per name. Music are named instances that loop or stop, one of
    /// them the background loop; songs go through the MediaPlayer. SoundOn and MusicOn gate them
    /// and are kept in the player's account.
    /// </summary>
    public class SoundManager : ISoundManager, IDisposable
    {
        #region Fields

        /// <summary>
        /// The sounds table is also the lock object for all five tables.
        /// </summary>
        private readonly Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
        private readonly Dictionary<string, SoundEffectInstance> soundInstances = new Dictionary<string, SoundEffectInstance>();
        private readonly Dictionary<string, SoundEffect> music = new Dictionary<string, SoundEffect>();
        private readonly Dictionary<string, SoundEffectInstance> musicInstances = new Dictionary<string, SoundEffectInstance>();
        private readonly Dictionary<string, Song> songs = new Dictionary<string, Song>();
        /// <summary>
        /// musicLoop names the background music. musicLoopPaused stops UpdateSoundObjects from
        /// replaying it between PauseMusicLoop and ResumeMusicLoop.
        /// </summary>
        private string musicLoop;
        private bool musicLoopPaused;
        /// <summary>
        /// Reading PlayerAccount.Instance here creates the account on first use, which loads its
        /// file and logs in at the casino server.
        /// </summary>
        private bool soundOn = PlayerAccount.Instance.SoundOn;
        private bool musicOn = PlayerAccount.Instance.MusicOn;

        #endregion

        #region Properties

        public event EventHandler<SoundManagerLoadingArgs> OnLoading;

        public bool SoundOn
        {
            get { return soundOn; }
            set
            {
                soundOn = value;
                PlayerAccount.Instance.SoundOn = value;
                // Only tracked instances are stopped; effects started by PlaySoundNew have no
                // instance here, so they play out.
                if (!soundOn)
                    lock (sounds)
                        foreach (var instance in soundInstances.Values)
                            instance.Stop();
            }
        }

        public bool MusicOn
        {
            get { return musicOn; }
            set
            {
                musicOn = value;
                PlayerAccount.Instance.MusicOn = value;
                // musicLoop stays set, so UpdateSoundObjects restarts the loop when music is
                // switched on again, while other stopped music and songs stay stopped.
                if (!musicOn)
                {
                    lock (sounds)
                        foreach (var instance in musicInstances.Values)
                            instance.Stop();
                    if (MediaPlayer.State != MediaState.Stopped)
                        MediaPlayer.Stop();
                }
            }
        }

        /// <summary>
        /// True while the user's own music plays and the game must leave the MediaPlayer alone.
        /// </summary>
        public bool UserRequest
        {
            get { return !MediaPlayer.GameHasControl; }
        }

        #endregion

        #region Loading

        public void LoadSound(ContentManager content, string name)
        {
            // For example, "Sounds/Click" is stored and played as "Click".
            LoadSoundAs(content, name, AssetName(name));
        }

        public void LoadSoundAs(ContentManager content, string name, string newName)
        {
            Load(sounds, content, name, newName);
        }

        public void LoadMusic(ContentManager content, string name)
        {
            LoadMusic(content, name, AssetName(name));
        }

        public void LoadMusic(ContentManager content, string source, string name)
        {
            Load(music, content, source, name);
        }

        public void LoadSong(ContentManager content, string name)
        {
            // Unlike Load, a song is loaded and announced again even when its name is already in
            // the table, and the new one replaces the old.
            DoLoading(name);
            var song = content.Load<Song>(name);
            // Songs are keyed by the short name, so PlaySong and RemoveSong take "theme", not
            // "Music/theme".
            lock (sounds)
                songs[AssetName(name)] = song;
        }

        public void RemoveSound(string name)
        {
            // The tracked instance is disposed; the SoundEffect itself is only dropped from the
            // table, since the ContentManager that loaded it still owns it.
            Remove(sounds, soundInstances, name);
        }

        public void RemoveMusic(string name)
        {
            Remove(music, musicInstances, name);
        }

        public void RemoveSong(string name)
        {
            lock (sounds)
                songs.Remove(name);
        }

        #endregion

        #region Sounds

        public void PlaySound(string name, bool loop)
        {
            PlaySound(name, loop, 1f);
        }

        public void PlaySound(string name, bool loop, float volume)
        {
            // With sound off the request is dropped, not queued.
            if (soundOn)
                Play(sounds, soundInstances, name, loop, volume);
        }

        public void PlaySoundNew(string name)
        {
            PlaySoundNew(name, 1f);
        }

        public void PlaySoundNew(string name, float volume)
        {
            SoundEffect sound;
            // The lookup runs under the lock and playback outside it. Each call starts an
            // untracked effect, so repeated calls overlap and StopSound cannot stop them.
            lock (sounds)
                if (!soundOn || !sounds.TryGetValue(name, out sound))
                    return;
            sound.Play(volume, 0f, 0f);
        }

        public void StopSound(string name)
        {
            Stop(soundInstances, name);
        }

        #endregion

        #region Music

        public void PlayMusic(string name, bool loop)
        {
            PlayMusic(name, loop, 1f);
        }

        public void PlayMusic(string name, bool loop, float volume)
        {
            // With music off nothing is remembered here; only the background loop is started
            // later, by UpdateSoundObjects.
            if (musicOn)
                Play(music, musicInstances, name, loop, volume);
        }

        public void PlayMusicNew(string name)
        {
            // The music then plays once from its start, even if its instance was looping before.
            StopMusic(name);
            PlayMusic(name, false);
        }

        public void StopMusic(string name)
        {
            Stop(musicInstances, name);
        }

        public void PauseMusic(string name)
        {
            SoundEffectInstance instance;
            lock (sounds)
                if (musicInstances.TryGetValue(name, out instance) && instance.State == SoundState.Playing)
                    instance.Pause();
        }

        public void ResumeMusic(string name)
        {
            SoundEffectInstance instance;
            lock (sounds)
                if (musicOn && musicInstances.TryGetValue(name, out instance) && instance.State == SoundState.Paused)
                    instance.Resume();
        }

        public void AdjustMusicVolume(string name, float volume)
        {
            SoundEffectInstance instance;
            lock (sounds)
                if (musicInstances.TryGetValue(name, out instance))
                    instance.Volume = MathHelper.Clamp(volume, 0f, 1f);
        }

        /// <summary>
        /// Makes the named music the one background loop.
        /// </summary>
        public void PlayMusicLoop(string name)
        {
            // Asking again for the current loop keeps it, though Play restarts it from the start;
            // a different name stops the old loop first. With music off only the name is stored,
            // and UpdateSoundObjects starts the loop later.
            if (musicLoop != name)
                StopMusicLoop();
            musicLoop = name;
            musicLoopPaused = false;
            PlayMusic(name, true);
        }

        public void PauseMusicLoop()
        {
            if (musicLoop == null)
                return;
            // The flag is set even if the instance is not playing, so UpdateSoundObjects leaves
            // the loop alone until ResumeMusicLoop.
            musicLoopPaused = true;
            PauseMusic(musicLoop);
        }

        public void ResumeMusicLoop()
        {
            if (musicLoop == null)
                return;
            // If the loop was stopped rather than paused, ResumeMusic does nothing, and
            // UpdateSoundObjects replays it on the next frame now that the flag is clear.
            musicLoopPaused = false;
            ResumeMusic(musicLoop);
        }

        public void StopMusicLoop()
        {
            if (musicLoop != null)
                StopMusic(musicLoop);
            musicLoop = null;
        }

        #endregion

        #region Songs

        public void PlaySong(string name, bool loop, float volume)
        {
            Song song;
            lock (sounds)
                if (!musicOn || UserRequest || !songs.TryGetValue(name, out song))
                    return;
            MediaPlayer.IsRepeating = loop;
            MediaPlayer.Volume = MathHelper.Clamp(volume, 0f, 1f);
            MediaPlayer.Play(song);
        }

        public void StopSong()
        {
            if (!UserRequest && MediaPlayer.State != MediaState.Stopped)
                MediaPlayer.Stop();
        }

        public void PauseSong()
        {
            if (!UserRequest && MediaPlayer.State == MediaState.Playing)
                MediaPlayer.Pause();
        }

        public void ResumeSong()
        {
            // As with PlaySong, switching music off blocks resuming, and the user's own playback
            // is never touched.
            if (musicOn && !UserRequest && MediaPlayer.State == MediaState.Paused)
                MediaPlayer.Resume();
        }

        public void AdjustSongVolume(float volume)
        {
            MediaPlayer.Volume = MathHelper.Clamp(volume, 0f, 1f);
        }

        #endregion

        /// <summary>
        /// Called each frame: the background loop comes back, or starts if it was asked for while the
        /// music was off, when the music is switched on again.
        /// </summary>
        public void UpdateSoundObjects(GameTime gameTime)
        {
            SoundEffectInstance instance;
            lock (sounds)
                if (musicOn && musicLoop != null && !musicLoopPaused)
                {
                    // No instance yet means the loop was asked for while music was off. A stopped
                    // instance is replayed from its start with the volume it had.
                    if (!musicInstances.TryGetValue(musicLoop, out instance))
                        PlayMusic(musicLoop, true);
                    else if (instance.State == SoundState.Stopped)
                        instance.Play();
                }
        }

        public void Dispose()
        {
            lock (sounds)
            {
                // Only the instances are disposed; the SoundEffects and Songs are just forgotten.
                foreach (var instance in soundInstances.Values)
                    instance.Dispose();
                foreach (var instance in musicInstances.Values)
                    instance.Dispose();
                soundInstances.Clear();
                musicInstances.Clear();
                sounds.Clear();
                music.Clear();
                songs.Clear();
            }
            musicLoop = null;
        }

        #region Helpers

        /// <summary>
        /// The name an asset plays under: the last segment of its path.
        /// </summary>
        public static string AssetName(string path)
        {
            // Both separator kinds count. For example, "Sounds/Music/theme" has its last '/' at
            // index 12, which gives "theme". A name without a separator gives -1 + 1 = 0, so the
            // whole name is kept.
            return path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }

        private void DoLoading(string name)
        {
            // The event is raised with the asset path as given to the ContentManager, before the
            // load starts.
            if (OnLoading != null)
                OnLoading(this, new SoundManagerLoadingArgs(name));
        }

        private void Load(Dictionary<string, SoundEffect> target, ContentManager content, string source, string name)
        {
            // A name that is already loaded is neither reloaded nor announced. The content load
            // itself runs outside the lock, so other calls are not held up by it.
            lock (sounds)
                if (target.ContainsKey(name))
                    return;
            DoLoading(source);
            var effect = content.Load<SoundEffect>(source);
            lock (sounds)
                target[name] = effect;
        }

        private void Remove(Dictionary<string, SoundEffect> target, Dictionary<string, SoundEffectInstance> instances, string name)
        {
            lock (sounds)
            {
                SoundEffectInstance instance;
                if (instances.TryGetValue(name, out instance))
                {
                    instance.Dispose();
                    instances.Remove(name);
                }
                target.Remove(name);
            }
        }

        private void Play(Dictionary<string, SoundEffect> source, Dictionary<string, SoundEffectInstance> instances, string name, bool loop, float volume)
        {
            lock (sounds)
            {
                SoundEffect effect;
                if (!source.TryGetValue(name, out effect))
                    return;
                SoundEffectInstance instance;
                // An instance is recreated when it was disposed or its loop flag differs, so a
                // looping request never reuses a one-shot instance, or the reverse.
                if (instances.TryGetValue(name, out instance) && (instance.IsDisposed || instance.IsLooped != loop))
                {
                    instance.Dispose();
                    instances.Remove(name);
                    instance = null;
                }
                if (instance == null)
                {
                    instance = effect.CreateInstance();
                    instance.IsLooped = loop;
                    instances[name] = instance;
                }
                // Stopping first makes a repeated call restart the sound from its beginning rather
                // than let it run on. The volume is clamped, so 1.5 becomes 1 and -0.2 becomes 0.
                instance.Stop();
                instance.Volume = MathHelper.Clamp(volume, 0f, 1f);
                instance.Play();
            }
        }

        private void Stop(Dictionary<string, SoundEffectInstance> instances, string name)
        {
            SoundEffectInstance instance;
            lock (sounds)
                if (instances.TryGetValue(name, out instance))
                    instance.Stop();
        }

        #endregion
    }
}
