/*
 * Reads and writes the app token under one fixed secure-storage key. SaveToken returns true once
 * the write finishes without throwing.
 */
using SharedCore.Device;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SharedUI
{
    public static class AppStorage
    {
        public static async Task<string> LoadToken() => await SharedEssentials.GetSecureStorage.GetAsync("CoreToken");
        public static async Task<bool> SaveToken(string token)
        {
            await SharedEssentials.GetSecureStorage.SetAsync("CoreToken", token);
            return true;
        }
    }
}
