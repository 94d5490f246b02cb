// 系统管理页面脚本：复制文本、下载文件、退出/重启提示页（页面通过 JS 互操作调用）
window.obdanoManager = {
    copyText: async function (text) {
        if (navigator.clipboard && window.isSecureContext) {
            await navigator.clipboard.writeText(text);
            return;
        }
        // 非安全上下文（如局域网 http 地址）没有 clipboard API
        const area = document.createElement("textarea");
        area.value = text;
        area.style.position = "fixed";
        area.style.opacity = "0";
        document.body.appendChild(area);
        area.select();
        try {
            if (!document.execCommand("copy")) {
                throw new Error("copy failed");
            }
        } finally {
            area.remove();
        }
    },
    downloadFile: function (fileName, url) {
        const link = document.createElement("a");
        link.href = url;
        link.download = fileName;
        document.body.appendChild(link);
        link.click();
        link.remove();
    },
    // 连接随后断开，页面换成提示内容，不再显示重连界面
    showExitPage: function (title, message, langCode) {
        if (langCode) {
            document.documentElement.lang = langCode;
        }
        document.title = title;
        const page = document.createElement("div");
        page.className = "manage-exit-page";
        const heading = document.createElement("h1");
        heading.textContent = title;
        const text = document.createElement("p");
        text.textContent = message;
        page.append(heading, text);
        document.body.appendChild(page);
        document.body.classList.add("manage-exited");
    }
};
