// Stand-in for Masa.Blazor's script: the cookie helpers named by JsInteropConstants.
window.MasaBlazor = {
  getCookie: function (name) {
    const prefix = encodeURIComponent(name) + "=";
    const found = document.cookie.split("; ").find(c => c.startsWith(prefix));
    return found ? decodeURIComponent(found.substring(prefix.length)) : null;
  },
  setCookie: function (name, value) {
    document.cookie = encodeURIComponent(name) + "=" + encodeURIComponent(value ?? "") + "; path=/; max-age=31536000";
  }
};
