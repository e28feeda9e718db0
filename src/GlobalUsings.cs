// The game calls its translations both as Translations and as
// Assets.SimpleLocalization.Scripts.Translations: one class under two names.
global using Translations = Assets.SimpleLocalization.Scripts.Translations;
